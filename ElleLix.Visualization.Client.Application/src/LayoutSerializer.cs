namespace ElleLix.Visualization.Client.Application
{
   using System;
   using System.IO;
   using ElleLix.Visualization.Client.Common;
   using ElleLix.Diagnostics;

   /// <summary>
   /// A static class used to abstract reading and writing blobs used to persist layouts
   /// and navigation models.  Provider specific code is responsible for reading and writing
   /// the data, however they must adhere to this format.
   /// </summary>
   public static class LayoutSerializer
   {
      #region Constants

      /// <summary>
      /// The current version of the blob format.
      /// </summary>
      private const int CurrentVersion = 3;

      #endregion Constants

      #region Public Methods and Operators

      /// <summary>
      /// Serializes the byte arrays to the specified writer.
      /// </summary>
      /// <param name="stream">
      /// This stream that the blobs will be written to.  (e.g. write to database).
      /// </param>
      /// <param name="layoutBlob">
      /// The blob containing the serialized layout information for the current layout.
      /// </param>
      /// <param name="navigationBlob">
      /// The blob containing the serialized navigation information for the niavigation model.
      /// </param>
      /// <param name="contentBlob">The blob containing the serialized content information.</param>
      /// <exception cref="System.ArgumentNullException">
      /// Thrown if any of the method parameters are null
      /// </exception>
      public static void SaveBlobs(Stream stream, byte[] layoutBlob, byte[] navigationBlob, byte[] contentBlob)
      {
         ThrowHelper.ThrowIfArgumentNull(stream, "stream");
         ThrowHelper.ThrowIfArgumentNull(layoutBlob, "layoutBlob");
         ThrowHelper.ThrowIfArgumentNull(navigationBlob, "navigationBlob");
         ThrowHelper.ThrowIfArgumentNull(contentBlob, "contentBlob");

         // Format: an Int32 version, then for layout, navigation and content in that order an
         // Int32 length followed by that many bytes. An empty blob is written as length 0 with no
         // bytes. LoadBlobs reads in the same order, so the two must change together.
         using (BinaryWriter writer = new BinaryWriter(new StreamWrapper(stream)))
         {
            writer.Write(CurrentVersion);
            writer.Write(layoutBlob.Length);
            if (layoutBlob.Length > 0)
            {
               writer.Write(layoutBlob);
            }

            writer.Write(navigationBlob.Length);
            if (navigationBlob.Length > 0)
            {
               writer.Write(navigationBlob);
            }

            writer.Write(contentBlob.Length);
            if (contentBlob.Length > 0)
            {
               writer.Write(contentBlob);
            }
         }
      }

      /// <summary>
      /// Deserializes the blobs from the specified stream.
      /// </summary>
      /// <param name="stream">
      /// The stream containing the serialized blobs.  (e.g. read from database).
      /// </param>
      /// <param name="layoutBlob">
      /// The blob containing the serialized layout information for the current layout.
      /// </param>
      /// <param name="navigationBlob">
      /// The blob containing the serialized navigation information for the niavigation model.
      /// </param>
      /// <param name="contentBlob">The blob containing the serialized content information.</param>
      /// <returns>
      /// Returns true if contented information is retrieved from serialized stream, and false when serialized
      /// stream does not contain content information.
      /// </returns>
      /// <exception cref="System.ArgumentNullException">
      /// Thrown if <paramref name="stream"/> is null
      /// </exception>
      public static bool LoadBlobs(Stream stream, out byte[] layoutBlob, out byte[] navigationBlob, out byte[] contentBlob)
      {
         ThrowHelper.ThrowIfArgumentNull(stream, "stream");

         layoutBlob = null;
         navigationBlob = null;
         contentBlob = null;

         using (BinaryReader reader = new BinaryReader(new StreamWrapper(stream)))
         {
            try
            {
               // A version newer than CurrentVersion is not read and returns false with all blobs
               // null. Version 1 holds only the layout, version 2 adds navigation and version 3
               // adds content.
               Int32 version = reader.ReadInt32();

               // This is the inverse of the above code, but using the version to determine
               // if there were one arrays written or three.  This assumes that when we change
               // the format of all 3 blobs (layout, navigation, content), we would update all 3
               // not individually update them.  (meaning they would all have the same version)
               if (version <= CurrentVersion)
               {
                  // Get the layout blob
                  Int32 blobLength = reader.ReadInt32();
                  // A length of zero or less leaves the blob null, not an empty array.
                  if (blobLength > 0)
                  {
                     // ReadBytes returns a shorter array at end of stream instead of throwing.
                     // Only a missing length prefix raises EndOfStreamException.
                     layoutBlob = reader.ReadBytes(blobLength);
                  }

                  // Get the navigation blob
                  if (version >= 2)
                  {
                     blobLength = reader.ReadInt32();
                     if (blobLength > 0)
                     {
                        navigationBlob = reader.ReadBytes(blobLength);
                     }
                  }

                  // Get the content blob
                  if (version >= 3)
                  {
                     blobLength = reader.ReadInt32();
                     if (blobLength > 0)
                     {
                        contentBlob = reader.ReadBytes(blobLength);
                     }
                  }

                  // True for any current or older version, even when some blobs stay null, so
                  // callers must check each blob themselves.
                  return true;
               }
            }
            catch (EndOfStreamException ex)
            {
               // Blobs read before the stream ended stay assigned even though the method returns
               // false.
               Logger.LogWarning(() => "Could not Load the NavigationModel or Layout from the Layout Entity.", ex);
            }
         }

         return false;
      }

      #endregion Public Methods and Operators
   }
}
