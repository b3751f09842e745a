using System;
using System.IO;
using System.Text;
using System.Threading;
using ElleLix.Client.MEFHelper;
using ElleLix.Client.ViewApp.CommonTypes;
using ElleLix.Visualization.Client.Application.Model;
using ElleLix.Visualization.Layout.Runtime;
using Xunit;

namespace ElleLix.Visualization.Client.Application.Tests
{
    /// <summary>
    /// The runtime's loading paths that need no WPF type: content containers from navigation
    /// files and the content info of missing content. (Model.App's assembly probing cannot run
    /// under Mono: ResolveAssembly names View.App, whose WPF field fails to load, so the method
    /// does not compile; and once View.App has failed, ContentLoader fails to load too.)
    /// </summary>
    public class RuntimeTests
    {
        [Fact]
        public void LoadContentContainer_SkipsTwoSections_LoadsTheRest()
        {
            var factory = ServicesLoader.GetOrAddService(typeof(IContentContainerFactory), new FakeContainerFactory());
            var path = Path.GetTempFileName();
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(3);
                writer.Write(new byte[] { 1, 2, 3 });
                writer.Write(2);
                writer.Write(new byte[] { 4, 5 });
                writer.Write(Encoding.ASCII.GetBytes("container"));
            }

            var loaded = (FakeContainer)ContentLoader.LoadContentContainer(path, "Tank1");
            var missing = (FakeContainer)ContentLoader.LoadContentContainer(path + ".none", "Tank1");
            File.WriteAllBytes(path, new byte[] { 3, 0 });
            var cutShort = ContentLoader.LoadContentContainer(path, "Tank1");
            File.Delete(path);

            Assert.Equal(new[] { "container", "Tank1" }, new[] { loaded.Loaded, loaded.OwningObject });
            Assert.Equal(new string[] { null, null }, new[] { missing.Loaded, missing.OwningObject });
            // A file that cannot be read gives null, and the container made for it is disposed.
            Assert.Null(cutShort);
            Assert.True(factory.Created.Disposed);
        }

        [Fact]
        public void ContentInfo_MissingContent_IsFlaggedWithItsPlaceholder()
        {
            var content = new ContentInfo("Pump1");
            var layout = new ContentInfo("Overview", true);

            Assert.True(content.IsMissingContent && layout.IsMissingContent);
            Assert.Equal("Pump1", content.Display.Name);
            Assert.Contains("<app:ContentMessageControl ContentName=\"{Binding DisplayName}\" xmlns:app", content.Display.XamlElement);
            Assert.Contains("Title=\"Layout Not Available\"", layout.Display.XamlElement);
            Assert.False(new ContentInfo(new Display()).IsMissingContent);
        }

        [Fact]
        public void ContentInfo_ContentType_ComesFromTheDisplayElseEmpty()
        {
            // Layout (which takes precedence) holds a WPF colour, so it cannot be built here.
            Assert.Equal("Trend", new ContentInfo(new Display { ContentType = "Trend" }).ContentType);
            Assert.Equal(string.Empty, new ContentInfo(null, null).ContentType);
        }

        private sealed class FakeContainerFactory : IContentContainerFactory
        {
            public FakeContainer Created { get; private set; }

            public IContentContainer CreateContentContainer() => this.Created = new FakeContainer();

            public IContentContainer CreateViewappContentContainer() => new FakeContainer();
        }

        private sealed class FakeContainer : IContentContainer
        {
            public string OwningObject { get; private set; }

            public string Loaded { get; private set; }

            public void SetOwningObject(string owningObject) => this.OwningObject = owningObject;

            public void Load(Stream stream, bool loadMinimalVersion) => this.Loaded = new StreamReader(stream).ReadToEnd();

            public void PostLoad(string galaxyName, string contentName) { }

            public void ApplyBindingAndPropertyChanges(SynchronizationContext context) { }

            public void StartScripting(SynchronizationContext context, Action postAction, object rootView) { }

            public void AddScriptAwareContent(IScriptAware content, string paneName, int contentIndex = -1) { }

            public bool Disposed { get; private set; }

            public void Dispose() => this.Disposed = true;
        }
    }
}
