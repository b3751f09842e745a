/*
 * Assigns each screen of a saved layout to a connected monitor by comparing how screens and
 * monitors sit beside each other. The monitors become a second profile whose relationships come
 * from their touching areas. Starting from the first saved screen on the primary monitor, one walk
 * maps neighbors that match in direction and alignment, and a second walk matches direction only,
 * ranking rivals by position. Leftover screens take any free monitor, and any still left take the
 * primary one.
 */
using System.Collections.Generic;
using System.Linq;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Common.Model;

namespace ElleLix.Visualization.Client.Application.Model
{
    internal sealed class ScreenMapper
    {
        private readonly ScreenProfile screensProfile;
        private readonly ScreenProfile monitorsProfile;
        /// <summary>
        /// Maps each saved screen to the monitor-screen it got, or null until it is mapped; after
        /// the last fallback several keys can share one value.
        /// </summary>
        private readonly IDictionary<Screen, Screen> mappings;

        public ScreenMapper(ScreenProfile screens, IEnumerable<MonitorInfo> monitors)
        {
            screensProfile = screens;
            monitorsProfile = CreateProfileFromMonitors(monitors);
            mappings = screensProfile.Screens.ToDictionary(s => s, s => (Screen)null);
        }

        /// <summary>
        /// The steps assume that saved screens start with a null Monitor. Single throws unless
        /// exactly one monitor is primary, and First throws on an empty saved profile.
        /// </summary>
        public void MapScreensToMonitors()
        {
            AddMapping(screensProfile.Screens.First(), monitorsProfile.Screens.Single(s => s.Monitor.IsPrimary));
            MapMatchingScreens(screensProfile.Screens.First());
            
            // Screens that neither walk reached still have a null Monitor; the second walk
            // restarts from each mapped screen that borders one of them.
            var mappedScreens = screensProfile.Screens.Where(s => s.Monitor != null).ToList();
            if (mappedScreens.Count != screensProfile.Screens.Count)
            {
                foreach (var screen in mappedScreens.Where(s => s.Relationships.Any(r => r.Neighbor.Monitor == null)))
                {
                    MapMismatchedScreens(screen);
                }
            }

            MapToAvailableMonitors();
            MapRemainingScreensToPrimary();
        }

        public ScreenProfile MonitorProfile => monitorsProfile;

        private static ScreenProfile CreateProfileFromMonitors(IEnumerable<MonitorInfo> monitors)
        {
            var profile = new ScreenProfile(string.Empty);
            profile.Screens.AddRange(monitors.Select(m => new Screen(profile)
            {
                Name = m.Name, 
                Resolution = m.MonitorArea.Size,
                Monitor = m
            }));

            foreach (var screen in profile.Screens)
            {
                screen.Relationships.AddRange(GetRelationships(profile.Screens, screen, false));
            }

            return profile;
        }

        /// <summary>
        /// Skips neighbors the screen already relates to, so repeat calls add no duplicates. Both
        /// screens need a Monitor, whose areas decide touching, direction and alignment.
        /// </summary>
        private static IEnumerable<ScreenRelationship> GetRelationships(IEnumerable<Screen> screens, Screen screen, bool includeNonTouching)
        {
            return screens.Exclude(screen)
                .Where(neighbor => screen.Relationships.All(r => r.Neighbor != neighbor))
                .Where(neighbor => includeNonTouching || (ScreenRelationship.IsTouching(screen.Monitor.MonitorArea, neighbor.Monitor.MonitorArea)))
                .Select(neighbor => ScreenRelationship.Create(screen.Monitor.MonitorArea, neighbor.Monitor.MonitorArea, neighbor));
        }

        /// <summary>
        /// If B lies Right of A with alignment Both, the monitor-screen lying Right of A's monitor
        /// with alignment Both gets B, and the walk recurses from B. Without a match, B waits for
        /// the later passes; two matches make SingleOrDefault throw.
        /// </summary>
        private void MapMatchingScreens(Screen screen)
        {
            var monitor = mappings[screen];

            foreach (var unmappedNeighbor in GetUnmappedNeighbors(screen))
            {
                // Direction tells where the owning screen lies relative to its Neighbor, so the
                // screen side and the monitor side are both read from the newcomer's end.
                var relationship = unmappedNeighbor.Relationships.Single(r => r.Neighbor == screen);

                var matchingMonitor = monitorsProfile.Screens.SingleOrDefault(m =>
                    m.Relationships.Any(r => r.Neighbor == monitor &&
                        r.Direction == relationship.Direction &&
                        r.Alignment == relationship.Alignment));
                if (matchingMonitor != null)
                {
                    AddMapping(unmappedNeighbor, matchingMonitor);
                    MapMatchingScreens(unmappedNeighbor);
                }
            }
        }

        /// <summary>
        /// Works like MapMatchingScreens, but alignment is ignored and the chosen monitor must
        /// still be free.
        /// </summary>
        private void MapMismatchedScreens(Screen screen)
        {
            var monitor = mappings[screen];

            foreach (var unmappedNeighbor in GetUnmappedNeighbors(screen))
            {
                var relationship = unmappedNeighbor.Relationships.Single(r => r.Neighbor == screen);

                var candidates = GetCandidates(monitor, relationship);
                // With several candidates, the screen's rank in its own group picks the
                // candidate of equal rank; both lists use the same sort key. A screen ranked past
                // the last candidate takes none in this pass.
                var candidateIndex = candidates.Count > 1 ? GetCorrectCandidateIndex(unmappedNeighbor, relationship) : 0;
                if (candidateIndex < candidates.Count)
                {
                    var candidate = candidates.ElementAt(candidateIndex);
                    AddMapping(unmappedNeighbor, candidate);
                    MapMismatchedScreens(unmappedNeighbor);
                }
            }
        }

        private static List<Screen> GetUnmappedNeighbors(Screen screen)
        {
            return screen.Relationships.Where(r => r.Neighbor.Monitor == null).Select(rel => rel.Neighbor).ToList();
        }

        /// <summary>
        /// Returns the free monitor-screens that lie in the same direction from the given monitor.
        /// They first get relationships to one another, touching or not, so the sort key can see
        /// their placement; the key counts relationships in which the candidate lies Above or Left.
        /// With two free monitors side by side below, the left one holds a Left relationship to the
        /// other, scores one more, and sorts first; ties keep profile order.
        /// </summary>
        private List<Screen> GetCandidates(Screen monitor, ScreenRelationship relationship)
        {
            var candidates = monitorsProfile.Screens
                .Where(s => mappings.All(mapping => mapping.Value != s))
                .Where(s => s.Relationships.Any(rel => rel.Neighbor == monitor && rel.Direction == relationship.Direction)).ToList();

            foreach (var candidate in candidates)
            {
                candidate.Relationships.AddRange(GetRelationships(candidates, candidate, true));
            }

            return candidates.OrderByDescending(c => c.Relationships.Count(r => r.Direction == ScreenRelationshipDirection.Above ^ r.Direction == ScreenRelationshipDirection.Left)).ToList();
        }

        /// <summary>
        /// The screen itself is one of its siblings, so IndexOf never returns a negative index.
        /// </summary>
        private int GetCorrectCandidateIndex(Screen unmappedNeighbor, ScreenRelationship relationship)
        {
            var neighbors = GetUnmappedNeighbors(relationship)
                .OrderByDescending(s => s.Relationships.Count(r => r.Direction == ScreenRelationshipDirection.Above ^ r.Direction == ScreenRelationshipDirection.Left))
                .ToList();

            return neighbors.IndexOf(unmappedNeighbor);
        }

        private List<Screen> GetUnmappedNeighbors(ScreenRelationship relationship)
        {
            // The siblings: unmapped screens related to the same neighbor in the same direction.
            // They are saved screens, with no monitor area, and hold their relationships already.
            return screensProfile.Screens.Where(s => s.Monitor == null &&
                s.Relationships.Any(r => r.Neighbor == relationship.Neighbor && r.Direction == relationship.Direction)).ToList();
        }

        /// <summary>
        /// Each unmapped screen takes the first monitor-screen that no mapping points to; once none
        /// are free, the rest stay unmapped.
        /// </summary>
        private void MapToAvailableMonitors()
        {
            foreach (var screen in screensProfile.Screens.Where(s => s.Monitor == null))
            {
                foreach (var monitor in monitorsProfile.Screens.Where(monitor =>
                    mappings.All(mapping => mapping.Value != monitor)))
                {
                    AddMapping(screen, monitor);
                    break;
                }
            }
        }

        /// <summary>
        /// When screens outnumber monitors, the leftover screens share the primary monitor.
        /// </summary>
        private void MapRemainingScreensToPrimary()
        {
            var primaryMonitor = monitorsProfile.Screens.Single(s => s.Monitor.IsPrimary);
            foreach (var screen in screensProfile.Screens.Where(s => s.Monitor == null))
            {
                AddMapping(screen, primaryMonitor);
            }
        }

        /// <summary>
        /// Setting the saved screen's Monitor marks it as mapped for the other methods. A
        /// monitor-screen shared by several screens keeps the highest touch lock level and that
        /// screen's position.
        /// </summary>
        private void AddMapping(Screen source, Screen target)
        {
            mappings[source] = target;
            source.Monitor = target.Monitor;
            if (source.TouchLockLevel > target.TouchLockLevel)
            {
                target.TouchLockLevel = source.TouchLockLevel;
                target.TouchLockPosition = source.TouchLockPosition;
            }
        }
    }
}
