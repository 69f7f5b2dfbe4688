using System;
using System.Collections.Generic;
using System.Linq;
using BralaVan;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Client
{
    public class ClientContentManager : ContentManager
    {
        /// <summary>
        /// Picked once per instance: a GraphicModule setting of exactly "Xna" (case-sensitive)
        /// selects the .xnb list, and any other value selects the .xml list.
        /// </summary>
        public readonly string ContentDataFilename = Settings.Debug.GraphicModule.Equals("Xna") ? "Content.xnb" : "Content.xml";

        public ClientContentManager()
        {
        }

        protected override void LoadContentList(string localContentPath)
        {
            // Loads the content list into the name-keyed dictionary of entry lists from the file
            // chosen above.
            contentDataDictionary = ContentData.LoadContentDataList(localContentPath, ContentDataFilename);
            // An empty list is fatal through Application.Error unless
            // IgnoreNoContentForContentServer is set, in which case loading ends quietly with an
            // empty dictionary.
            if (contentDataDictionary.Count == 0)
            {
                if (IgnoreNoContentForContentServer)
                {
                    return;
                }
                BralaVan.Application.Error("Cannot continue, unable to load '" + ContentDataFilename + "' file. Cannot use any content! Make sure the file exists and is correct for the target platform.");
            }
        }

        /// <summary>
        /// Uses the base lookup first and builds a fallback entry only when that returns null.
        /// </summary>
        protected internal override ContentData GetContentData(Content contentClass, string name, ContentType type)
        {
            ContentData contentData = base.GetContentData(contentClass, name, type);
            if (contentData != null)
            {
                return contentData;
            }

            // If no content was found, return fallback content.
            List<ContentData> list = null;
            if (this.contentDataDictionary.Count == 0)
            {
                Log.Warning("ContentDataDictionary was empty, make sure that content is loaded and that you didn't start multiple unit tests.", false);
            }
            // These three names still get fallback content, but without the missing-file warning.
            if (name != "Berserker" && name != "LifeStealHealEffectName" && name != "ClanTile")
            {
                Log.Warning(string.Concat(new string[]
                {
                    "Failed to find content file for name '",
                    name,
                    "' of type '",
                    type.ToString(),
                    "', can only use fallback content until the content file is available."
                }), false);
            }
            // The fallback entry is English, belongs to the current project and carries the
            // current time.
            ContentData contentData2 = new ContentData(name, type, "English", "", BralaVan.Application.ProjectName, false, 0, DateTime.Now);
            // The fallback is appended to the list already held for this name, or to a new list
            // added under the name.
            if (!this.contentDataDictionary.TryGetValue(name, out list))
            {
                list = new List<ContentData>();
                this.contentDataDictionary.Add(name, list);
            }
            list.Add(contentData2);
            return contentData2;
        }

        public override void Run()
        {
            base.Run();
        }
    }
}
