/*
 * Declares the post-screen fog of war shader feature, which requires the basic feature, has no
 * parameters and writes or reads no binary data.
 */
using System.Collections.Generic;
using System.IO;

using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
   public class FogOfWarShaderFeature : IShaderFeature, ISaveBinary
   {
      public ShaderFeatureFlags ShaderFeature
      {
         get { return ShaderFeatureFlags.PostScreenFogOfWar; }
      }

      public ShaderFeatureFlags RequiredShaderFeatures
      {
         get { return ShaderFeatureFlags.Basic; }
      }

      public Dictionary<string, object> Parameters
      {
         // Each get returns a new empty dictionary, so changes a caller makes to it are lost.
         get { return new Dictionary<string, object>(); }
      }

      public FogOfWarShaderFeature()
      {
      }

      public FogOfWarShaderFeature(BinaryReader reader)
      {
         // Load reads no bytes, so the reader's position stays where it was.
         Load(reader);
      }

      public void Save(BinaryWriter writer)
      {
      }

      public void Load(BinaryReader reader)
      {
      }
   }
}
