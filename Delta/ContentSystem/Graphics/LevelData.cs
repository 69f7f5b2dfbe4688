/*
 * Saves and loads a level as a version number, a list of mesh names and an optional block of
 * camera data. Save and Load must keep the same field order: Int32 count, one length-prefixed
 * string per mesh, then a Boolean flag followed by the camera data when it is true.
 */
using System.Collections.Generic;
using System.IO;

namespace Delta.ContentSystem.Graphics
{
    /// <summary>
    /// Holds the level data: the names of the optimized meshes and the optional camera data.
    /// </summary>
    public class LevelData : BinaryContent
    {
        const int VersionNumber = 1;

        public CameraData cameraData;
        public List<Graphics.MeshData> optimizedMeshes = new List<Graphics.MeshData>();

        #region Life Time

        public LevelData(string setLevelName) : base(setLevelName, ContentType.Level, true) { }

        #endregion

        #region Save / Load

        public void Save(BinaryWriter writer)
        {
            writer.Write(VersionNumber);

            // Save chunk count
            writer.Write(optimizedMeshes.Count);

            // Save chunks
            foreach (Graphics.MeshData data in optimizedMeshes)
            {
                // Drops the first and last character of each mesh name, so names shorter than 2
                // characters throw; Load stores the read strings as they are, without adding those
                // characters back.
                writer.Write(data.Name.Substring(1, data.Name.Length - 2));
            }

            // Save the cameras
            writer.Write(cameraData != null);

            if (cameraData != null)
            {
                cameraData.Save(writer);
            }
        }

        /// <summary>
        /// Rewinds to the start of the stream because the version number is the first value
        /// written.
        /// </summary>
        public override void Load(Stream stream)
        {
            if (stream.Position > 0L)
                stream.Position = 0L;
            BinaryReader reader = new BinaryReader(stream);

            int version = reader.ReadInt32();

            // On a version mismatch nothing is read, and the meshes and camera keep their earlier
            // values.
            if (version != VersionNumber)
            {
                Content.WarnInvalidVersion(GetType().Name, VersionNumber, version);
                return;
            }
            int numChunks = reader.ReadInt32();
            // Clearing the list first keeps a second Load from appending duplicates.
            this.optimizedMeshes.Clear();
            for (int i = 0; i < numChunks; i++)
            {
                string relativeContentPath = reader.ReadString();
                this.optimizedMeshes.Add(new Graphics.MeshData(relativeContentPath));
            }

            // When the flag is false, cameraData keeps any value it already had.
            bool hasCameraData = reader.ReadBoolean();
            if (hasCameraData)
            {
                this.cameraData = new CameraData(reader);
            }
        }

        #endregion
    }
}
