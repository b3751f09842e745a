/*
 * Tests screen profiles: saving and loading single profiles and collections, primary-screen
 * handling, per-screen geometry, relationships between touching screen areas, and ScreenMapper
 * assigning profile screens to physical monitors. ThreeInARow builds the shared fixture, three
 * 1920 by 1080 screens side by side with Left and Right each related to the main screen in both
 * directions. Each test builds a fresh copy, because the mapper writes its results into the
 * profile's screens.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using ElleLix.Visualization.Client.Application.Model;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.Model;
using Xunit;

namespace ElleLix.Visualization.Client.Application.Tests
{
    public class ScreenProfileTests
    {
        /// <summary>
        /// The three areas sit edge to edge along the x axis, so Main touches both of the others
        /// while Left and Right do not touch each other.
        /// </summary>
        private static readonly Rect LeftArea = new Rect(0, 0, 1920, 1080);
        private static readonly Rect MainArea = new Rect(1920, 0, 1920, 1080);
        private static readonly Rect RightArea = new Rect(3840, 0, 1920, 1080);

        /// <summary>Left | Main | Right, related both ways as the profile editor relates touching screens.</summary>
        private static ScreenProfile ThreeInARow()
        {
            var profile = new ScreenProfile("Control Room");
            // Init supplies the primary screen, which the load test expects to be named Screen1
            // and to have a taskbar.
            profile.Init();
            var main = profile.Primary;
            var left = new Screen(profile) { Name = "Left", IsTouchscreen = true, TouchLockLevel = TouchLockLevel.Full, TouchLockPosition = TouchLockPosition.Top };
            var right = new Screen(profile) { Name = "Right", HasTaskbar = true, TaskbarPosition = TaskbarPosition.Left };
            profile.Screens.Add(left);
            profile.Screens.Add(right);
            Relate(left, LeftArea, main, MainArea);
            Relate(right, RightArea, main, MainArea);
            return profile;
        }

        /// <summary>
        /// Each screen lists the other as a neighbour, with direction and alignment computed from
        /// its own area first.
        /// </summary>
        private static void Relate(Screen a, Rect areaA, Screen b, Rect areaB)
        {
            a.Relationships.Add(ScreenRelationship.Create(areaA, areaB, b));
            b.Relationships.Add(ScreenRelationship.Create(areaB, areaA, a));
        }

        /// <summary>
        /// Rewinds after saving so that Load reads from the start of the stream.
        /// </summary>
        private static MemoryStream Saved(System.Action<Stream> save)
        {
            var stream = new MemoryStream();
            save(stream);
            stream.Position = 0;
            return stream;
        }

        [Fact]
        public void Profile_SaveAndLoad_KeepsNameScreensAndRelationships()
        {
            // Loading into a profile created with an empty name checks that the name comes from
            // the stream.
            var loaded = new ScreenProfile(string.Empty);
            loaded.Load(Saved(ThreeInARow().Save));

            Assert.Equal("Control Room", loaded.Name);
            Assert.Equal(new[] { "Screen1", "Left", "Right" }, loaded.Screens.Select(s => s.Name));
            var main = loaded.Primary;
            Assert.True(main.HasTaskbar);
            var left = loaded.Screens.Single(s => s.Name == "Left");
            Assert.True(left.IsTouchscreen);
            Assert.Equal(TouchLockLevel.Full, left.TouchLockLevel);
            Assert.Equal(TouchLockPosition.Top, left.TouchLockPosition);
            Assert.Equal(TaskbarPosition.Left, loaded.Screens.Single(s => s.Name == "Right").TaskbarPosition);
            // Left holds a single relationship, to main; Direction Left means its area lies to the
            // left of main's, and Both means the top and bottom edges line up.
            var toMain = left.Relationships.Single();
            Assert.Same(main, toMain.Neighbor);
            Assert.Equal(ScreenRelationshipDirection.Left, toMain.Direction);
            Assert.Equal(ScreenRelationshipAlignment.Both, toMain.Alignment);
            // Main keeps both of its relationships, to Left and to Right.
            Assert.Equal(2, main.Relationships.Count);
        }

        [Fact]
        public void Collection_SaveAndLoad_KeepsProfilesAndDefault()
        {
            var tablet = new ScreenProfile("Tablet") { DeviceType = ScreenProfileDeviceType.Tablet };
            tablet.Init();
            tablet.Primary.DiagonalSize = 8.4;
            var profiles = new ScreenProfileCollection { ThreeInARow(), tablet };
            // The default is set by reference; after loading it must be the very object at index
            // 1, not an equal copy.
            profiles.DefaultProfile = tablet;

            var loaded = new ScreenProfileCollection();
            loaded.Load(Saved(profiles.Save));

            Assert.Equal(new[] { "Control Room", "Tablet" }, loaded.Select(p => p.Name));
            Assert.Same(loaded[1], loaded.DefaultProfile);
            var screen = loaded.DefaultProfile.Primary;
            Assert.Equal(ScreenProfileDeviceType.Tablet, loaded.DefaultProfile.DeviceType);
            Assert.Equal(8.4, screen.DiagonalSize);
            // Fields not set on the tablet load as its defaults: model Custom, no taskbar, and a
            // portrait 1080 by 1920 resolution.
            Assert.Equal("Custom", screen.DeviceModel);
            Assert.False(screen.HasTaskbar);
            Assert.Equal(new Size(1080, 1920), screen.Resolution);
        }

        /// <summary>
        /// The inputs are a Desktop profile with no screens, a screen with a non-numeric width, and
        /// an unclosed element. Assert.Throws matches the exact type, so both loaders must raise
        /// ScreenProfilesSerializationException itself, not an XML or format exception.
        /// </summary>
        [Theory]
        [InlineData("<Profile DeviceType=\"Desktop\" />")]
        [InlineData("<Profile DeviceType=\"StandardMonitor\"><Screen Name=\"A\" Width=\"wide\" Height=\"1\" /></Profile>")]
        [InlineData("<Profile DeviceType=\"StandardMonitor\">")]
        public void Load_InvalidProfile_ThrowsSerializationException(string xml)
        {
            var profile = new ScreenProfile("P");
            Assert.Throws<ScreenProfilesSerializationException>(() => profile.Load(new MemoryStream(Encoding.UTF8.GetBytes(xml))));
            Assert.Throws<ScreenProfilesSerializationException>(() => new ScreenProfileCollection().Load(new MemoryStream(Encoding.UTF8.GetBytes(xml))));
        }

        [Fact]
        public void Primary_MovesScreenToFront_AndRejectsForeignScreen()
        {
            var profile = ThreeInARow();
            var right = profile.Screens.Last();
            // Setting Primary moves that screen to the front and keeps the others in their
            // previous order.
            profile.Primary = right;
            Assert.Equal(new[] { "Right", "Screen1", "Left" }, profile.Screens.Select(s => s.Name));
            // A screen constructed for the profile but never added to Screens is rejected.
            Assert.Throws<System.InvalidOperationException>(() => profile.Primary = new Screen(profile));
        }

        [Fact]
        public void Geometry_PpiLogicalAndAdjustedResolution()
        {
            var monitor = ThreeInARow().Primary;
            Assert.Equal(92, monitor.PPI);
            Assert.Equal(monitor.Resolution, monitor.LogicalResolution);
            // Normal layout with a taskbar gives 1918 by 1005, while FloatingInWindow keeps the
            // full 1920 by 1080.
            Assert.Equal(new Size(1918, 1005), monitor.GetAdjustedResolution(LayoutState.Normal, true));
            Assert.Equal(new Size(1920, 1080), monitor.GetAdjustedResolution(LayoutState.FloatingInWindow, true));
            monitor.TaskbarPosition = TaskbarPosition.Right;
            // With the taskbar moved to the right, this call loses 62 pixels of width, from 1920
            // to 1858, and keeps the full height.
            Assert.Equal(new Size(1858, 1080), monitor.GetAdjustedResolution(LayoutState.FullScreen, false));

            var phone = new Screen(new ScreenProfile("Phone") { DeviceType = ScreenProfileDeviceType.Phone });
            // The phone's 1080 by 1920 resolution at 441 PPI maps to a logical 360 by 640, a third
            // of each side; a 10-inch diagonal gives 720 by 1280, and a zero diagonal gives 0 PPI
            // and leaves the logical size equal to the physical one.
            Assert.Equal(441, phone.PPI);
            Assert.Equal(new Size(360, 640), phone.LogicalResolution);
            phone.DiagonalSize = 10;
            Assert.Equal(new Size(720, 1280), phone.LogicalResolution);
            phone.DiagonalSize = 0;
            Assert.Equal(0, phone.PPI);
            Assert.Equal(new Size(1080, 1920), phone.LogicalResolution);
        }

        [Fact]
        public void Relationships_TouchingOverlappingAndCorners()
        {
            // Sharing an edge counts as touching but not as overlapping; Right and Left are a
            // screen width apart, so they do not touch.
            Assert.True(ScreenRelationship.IsTouching(MainArea, LeftArea));
            Assert.False(ScreenRelationship.IsTouching(RightArea, LeftArea));
            Assert.False(ScreenRelationship.IsOverlapping(MainArea, LeftArea));
            Assert.True(ScreenRelationship.IsOverlapping(new Rect(1000, 500, 1920, 1080), LeftArea));

            var corner = new Rect(1920, 1080, 1920, 1080);
            // Meeting only at a corner also counts as touching; the corner area lies to the right
            // of and below Left, which Create reports as Right with CornerBelow.
            Assert.True(ScreenRelationship.IsTouching(corner, LeftArea));
            var relationship = ScreenRelationship.Create(corner, LeftArea, new Screen(new ScreenProfile("P")) { Name = "N" });
            Assert.Equal(ScreenRelationshipDirection.Right, relationship.Direction);
            Assert.Equal(ScreenRelationshipAlignment.CornerBelow, relationship.Alignment);
            Assert.Equal("N", relationship.NeighborName);
            // An area only 500 high beside Left lines up at the top edge only, which gives Top
            // rather than Both.
            Assert.Equal(ScreenRelationshipAlignment.Top, ScreenRelationship.Create(new Rect(1920, 0, 1920, 500), LeftArea, relationship.Neighbor).Alignment);
        }

        /// <summary>
        /// Passes the same rectangle for both area arguments.
        /// </summary>
        private static MonitorInfo Monitor(string name, Rect area, bool primary = false) => new MonitorInfo(name, area, area, primary);

        [Fact]
        public void Mapper_FollowsRelationshipsFromThePrimary()
        {
            var profile = ThreeInARow();
            // Listed out of order, and the primary monitor is the middle one.
            var monitors = new[] { Monitor("East", RightArea), Monitor("Centre", MainArea, true), Monitor("West", LeftArea) };
            var mapper = new ScreenMapper(profile, monitors);
            mapper.MapScreensToMonitors();

            // Screens are matched by following relationships outward from the primary monitor, not
            // by list order, so Screen1 lands on Centre, Left on West and Right on East.
            Assert.Equal(new[] { "Centre", "West", "East" }, profile.Screens.Select(s => s.Monitor.Name));
            // The monitor takes the highest touch lock of the screens put on it.
            Assert.Equal(TouchLockLevel.Full, mapper.MonitorProfile.Screens.Single(s => s.Name == "West").TouchLockLevel);
        }

        [Fact]
        public void Mapper_LooserPassesThenPrimary_WhenMonitorsDiffer()
        {
            var profile = ThreeInARow();
            // Only two monitors; the right one sits lower, so no alignment matches.
            var monitors = new[] { Monitor("Main", new Rect(0, 0, 1920, 1080), true), Monitor("Lower", new Rect(1920, 200, 1920, 1080)) };
            new ScreenMapper(profile, monitors).MapScreensToMonitors();

            // No monitor lies to the left, and Lower sits 200 pixels down. Right still reaches
            // Lower in a looser pass, while Left finds no place and goes to the primary monitor,
            // Main.
            Assert.Equal(new[] { "Main", "Main", "Lower" }, profile.Screens.Select(s => s.Monitor.Name));
        }

        [Fact]
        public void Mapper_LooserPass_RanksStackedSiblingsLikeTheirMonitors()
        {
            // A tall main screen with two related screens stacked on its right; it lists the lower first.
            var profile = new ScreenProfile("Stacked");
            profile.Init();
            var main = profile.Primary;
            var upper = new Screen(profile) { Name = "RightUpper" };
            var lower = new Screen(profile) { Name = "RightLower" };
            profile.Screens.Add(upper);
            profile.Screens.Add(lower);
            // Main is twice as tall as each right screen, so both right screens touch its right
            // edge, and Upper and Lower are also related to each other.
            Rect mainArea = new Rect(0, 0, 1920, 2160), upperArea = new Rect(1920, 0, 1920, 1080), lowerArea = new Rect(1920, 1080, 1920, 1080);
            // Relating Lower first puts it ahead of Upper in main's list of relationships.
            Relate(lower, lowerArea, main, mainArea);
            Relate(upper, upperArea, main, mainArea);
            Relate(upper, upperArea, lower, lowerArea);
            // The monitors on the right are offset, so no alignment matches.
            var monitors = new[] { Monitor("Primary", mainArea, true), Monitor("Upper", new Rect(1920, 100, 1920, 1080)), Monitor("Lower", new Rect(1920, 1180, 1920, 1080)) };
            new ScreenMapper(profile, monitors).MapScreensToMonitors();

            // Despite that order, Upper maps to the Upper monitor and Lower to the Lower monitor,
            // ranked by their vertical positions as the monitors are.
            Assert.Equal(new[] { "Primary", "Upper", "Lower" }, profile.Screens.Select(s => s.Monitor.Name));
        }
    }
}
