/*
 * Describes where one screen lies next to a neighbor: a direction, an edge alignment and the
 * neighbor's name, which is what gets written to XML. The static helpers compare two rectangles
 * with y growing downward, and Create fills in a relationship from two areas. After loading, only
 * NeighborName is set, and the owning profile resolves Neighbor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Xml.Linq;

namespace ElleLix.Visualization.Client.Application.Model
{
    public sealed class ScreenRelationship
    {
        public ScreenRelationship()
        {
        }

        internal ScreenRelationship(XElement element)
        {
            Deserialize(element);
        }

        /// <summary>
        /// Tells where the owning screen lies relative to Neighbor: Right means the owning screen
        /// is to the neighbor's right.
        /// </summary>
        public ScreenRelationshipDirection Direction { get; set; }

        public ScreenRelationshipAlignment Alignment { get; set; }

        public string NeighborName { get; set; }

        public Screen Neighbor { get; internal set; }

        public static ScreenRelationship Create(Rect screenArea, Rect neighborArea, Screen neighbor)
        {
            return new ScreenRelationship
            {
                Neighbor = neighbor,
                NeighborName = neighbor.Name,
                Direction = GetDirection(screenArea, neighborArea),
                Alignment = GetAlignment(screenArea, neighborArea)
            };
        }

        [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator", Justification = "Screen areas should all be integers")]
        public static bool IsTouching(Rect screen, Rect neighbor)
        {
            return screen.Left == neighbor.Right ^ screen.Right == neighbor.Left &&
                   screen.Bottom >= neighbor.Top &&
                   screen.Top <= neighbor.Bottom ||
                   screen.Top == neighbor.Bottom ^ screen.Bottom == neighbor.Top &&
                   screen.Right >= neighbor.Left &&
                   screen.Left <= neighbor.Right;
        }

        /// <summary>
        /// Edges that only meet do not count; the interiors must overlap.
        /// </summary>
        public static bool IsOverlapping(Rect screen, Rect neighbor)
        {
            return screen.Bottom > neighbor.Top && screen.Top < neighbor.Bottom && screen.Right > neighbor.Left && screen.Left < neighbor.Right;
        }

        /// <summary>
        /// True when the rectangles share a row band or a column band but not both; the
        /// inequalities are strict, so a shared edge is not an overlap.
        /// </summary>
        public static bool PathsIntersect(Rect screen, Rect neighbor)
        {
            return (screen.Top < neighbor.Bottom && screen.Bottom > neighbor.Top) ^ (screen.Right > neighbor.Left && screen.Left < neighbor.Right);
        }

        internal XElement Serialize()
        {
            return new XElement(
                "ScreenRelationship",
                new XAttribute("Neighbor", NeighborName),
                new XAttribute("Direction", Direction),
                new XAttribute("Alignment", Alignment));
        }

        /// <summary>
        /// Enum.Parse throws on missing or unknown values; Neighbor is left unset for the profile
        /// to resolve.
        /// </summary>
        internal void Deserialize(XElement element)
        {
            NeighborName = (string)element.Attribute("Neighbor");
            Direction = (ScreenRelationshipDirection)Enum.Parse(typeof(ScreenRelationshipDirection), (string)element.Attribute("Direction"));
            Alignment = (ScreenRelationshipAlignment)Enum.Parse(typeof(ScreenRelationshipAlignment), (string)element.Attribute("Alignment"));
        }

        [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator", Justification = "Screen areas should all be integers")]
        private static ScreenRelationshipDirection GetDirection(Rect screen, Rect neighbor)
        {
            return screen.Left >= neighbor.Right ? ScreenRelationshipDirection.Right :
                screen.Right <= neighbor.Left ? ScreenRelationshipDirection.Left :
                screen.Top >= neighbor.Bottom ? ScreenRelationshipDirection.Below :
                ScreenRelationshipDirection.Above;
        }

        [SuppressMessage("ReSharper", "CompareOfFloatsByEqualityOperator", Justification = "Screen areas should all be integers")]
        private static ScreenRelationshipAlignment GetAlignment(Rect screen, Rect neighbor)
        {
            if (screen.Top == neighbor.Top && screen.Bottom == neighbor.Bottom ||
                screen.Left == neighbor.Left && screen.Right == neighbor.Right)
            {
                return ScreenRelationshipAlignment.Both;
            }
            if (screen.Top == neighbor.Top)
            {
                return ScreenRelationshipAlignment.Top;
            }
            if (screen.Bottom == neighbor.Bottom)
            {
                return ScreenRelationshipAlignment.Bottom;
            }
            if (screen.Left == neighbor.Left)
            {
                return ScreenRelationshipAlignment.Left;
            }
            if (screen.Right == neighbor.Right)
            {
                return ScreenRelationshipAlignment.Right;
            }
            if (screen.Bottom == neighbor.Top && (screen.Left == neighbor.Right || screen.Right == neighbor.Left))
            {
                return ScreenRelationshipAlignment.CornerAbove;
            }
            if (screen.Top == neighbor.Bottom && (screen.Left == neighbor.Right || screen.Right == neighbor.Left))
            {
                return ScreenRelationshipAlignment.CornerBelow;
            }
            return ScreenRelationshipAlignment.None;
        }
    }
}
