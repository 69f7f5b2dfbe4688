/*
 * Holds token info in two forms: JsonTokenInfo carries the optional raw user_id and expires_in
 * strings as serializable fields, and GoogleTokenInfo converts them into a user id and a numeric
 * expiry.
 */
using System;
using System.Runtime.Serialization;

namespace Delta.Platforms.MonoDroid.PlayServices
{
    [Serializable]
    public class JsonTokenInfo
    {
        [OptionalField]
        public string user_id;
        [OptionalField]
        public string expires_in;
    }

    public class GoogleTokenInfo
    {
        public string  UserId { get; private set; }

        public long    ExpiresIn { get; private set; }

        public GoogleTokenInfo(JsonTokenInfo info)
            : this(info.user_id, info.expires_in)
        {
        }

        /// <summary>
        /// Missing values fall back to defaults: a null userId gives an empty string, and an
        /// expiresIn of "3600" gives 3600 while null or "abc" gives 0.
        /// </summary>
        public GoogleTokenInfo(string userId, string expiresIn)
        {
            this.UserId       = string.Empty;
            this.ExpiresIn    = 0;

            if (userId != null)
            {
                this.UserId = userId;
            }

            if (expiresIn != null)
            {
                long expireTime = 0;
                if (long.TryParse(expiresIn, out expireTime))
                {
                    this.ExpiresIn = expireTime;
                }
            }
        }
    }
}
