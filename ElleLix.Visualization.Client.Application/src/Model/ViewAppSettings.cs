using System;
using System.IO;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.Model;

namespace ElleLix.Visualization.Client.Application.Model
{
    /// <summary>
    /// View Application settings that used in the ViewApp Host.
    /// </summary>
    public sealed class ViewAppSettings
    {
        /// <summary>
        /// Written first by Save. Load reads it but does not act on it, so the field order in Load
        /// and Save must stay identical.
        /// </summary>
        private const int VERSION = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewAppSettings" /> class.
        /// </summary>
        public ViewAppSettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewAppSettings" /> class.
        /// </summary>
        /// <param name="name">Name of the view app.</param>
        public ViewAppSettings(string name)
        {
            Name = name;
            ViewAppInstanceName = string.Empty;
        }

        /// <summary>
        /// Gets or sets the name of the view app.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the Repository.
        /// </summary>
        public string RepositoryName { get; set; }

        /// <summary>
        /// Gets or sets the name of the Repository Node.
        /// </summary>
        public string RepositoryNodeName { get; set; }

        /// <summary>
        /// Gets or sets the selected screen profile.
        /// </summary>
        public string SelectedScreenProfile { get; set; }

        /// <summary>
        /// Gets or sets the screen profile reference index.
        /// </summary>
        public int ScreenProfileReferenceIndex { get; set; }

        /// <summary>
        /// Gets a value indicating whether the view app is in read-only mode.
        /// </summary>
        public bool ViewAppReadOnly { get; private set; }

        /// <summary>
        /// Gets the view app instance name.
        /// </summary>
        public string ViewAppInstanceName { get; private set; }

        /// <summary>
        /// Loads the viewapp settings from the specified <paramref name="stream" />.
        /// </summary>
        /// <param name="stream">stream to use.</param>
        /// <exception cref="IOException">When an I/O error occurs.</exception>
        public void Load(Stream stream)
        {
            ThrowHelper.ThrowIfArgumentNull(stream, "stream");

            try
            {
                // Disposing the BinaryReader also closes stream.
                using (var reader = new BinaryReader(stream))
                {                   
                    reader.ReadInt32(); // Do not remove, check for version
                    this.ScreenProfileReferenceIndex = reader.ReadInt32();
                    this.SelectedScreenProfile = reader.ReadString();
                    this.Name = reader.ReadString();
                    this.RepositoryName = reader.ReadString();
                    this.RepositoryNodeName = reader.ReadString();
                    this.ViewAppReadOnly = reader.ReadBoolean();
                    this.ViewAppInstanceName = reader.ReadString();
                }
            }
            catch (Exception exception)
            {
                // Any failure, such as a stream that ends early, is rethrown as IOException with
                // the original message appended.
                throw new IOException("Invalid config file" + exception.Message);
            }
        }        

        /// <summary>
        /// Saves the settings to the specified <paramref name="stream" />.
        /// </summary>
        /// <param name="stream">stream to use.</param>
        public void Save(Stream stream)
        {
            ThrowHelper.ThrowIfArgumentNull(stream, "stream");

            // Disposing the BinaryWriter also closes stream.
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(VERSION);
                writer.Write(this.ScreenProfileReferenceIndex);
                // A null or whitespace-only profile is stored as empty, so it loads back as an
                // empty string.
                writer.Write(!string.IsNullOrWhiteSpace(this.SelectedScreenProfile) ? this.SelectedScreenProfile : string.Empty);
                // BinaryWriter rejects null strings, so Name, RepositoryName, RepositoryNodeName
                // and ViewAppInstanceName must be set. The parameterless constructor leaves them
                // null.
                writer.Write(this.Name);
                writer.Write(this.RepositoryName);
                writer.Write(this.RepositoryNodeName);
                writer.Write(this.ViewAppReadOnly);
                writer.Write(this.ViewAppInstanceName);
            }
        }
    }
}
