using System;
using Delta.Utilities.Helpers;

namespace Delta.Graphics.BaseOpenGL
{
   /// <summary>
   /// This class is used to save information for vertex array object creation.
   /// </summary>
   public class VaoData
   {
      /// <summary>
      /// ID of the VAO as assigned by the native GL binding.
      /// </summary>
      public Int32 NativeVertexArrayID;

      /// <summary>
      /// ID of the VBO as assigned by the native GL binding.
      /// </summary>
      public Int32 NativeVertexBufferID;

      /// <summary>
      /// ID of the IBO as assigned by the native GL binding.
      /// </summary>
      public Int32 NativeIndexBufferID;

      /// <summary>
      /// Hash code of the data described by this VaoData.
      /// </summary>
      public Int32 LastHashCodeVertices;

      /// <summary>
      /// Hash code of the indices of this VaoData.
      /// </summary>
      public Int32 LastHashCodeIndices;

      public Int32 NumberOfUsedVertices;
      public Int32 NumberOfUsedIndices;
      public Int32 CurrentMaxNumberOfVertices;
      public Int32 CurrentMaxNumberOfIndices;

      public VaoData()
      {
         NativeVertexArrayID = -1;
         NativeVertexBufferID = -1;
         NativeIndexBufferID = -1;

         // -1 on the counts and IDs means nothing has been allocated yet; hashes start at 0.
         NumberOfUsedVertices = -1;
         NumberOfUsedIndices = -1;
         CurrentMaxNumberOfVertices = -1;
         CurrentMaxNumberOfIndices = -1;

         LastHashCodeVertices = 0;
         LastHashCodeIndices = 0;
      }
   }
}
