using System;
using OpenTK;

namespace ZalmeVan.Optimization
{
    /// <summary>
    /// One instruction of a street genome: grow a street of Length at Angle (degrees) from the
    /// point its parent reached. Seeds have ParentIndex -1 and stand at Position.
    /// </summary>
    [Serializable]
    public class InstructionNodeAbsolute
    {
        public InstructionNodeAbsolute(long index)
        {
            Index = index;
        }

        public InstructionNodeAbsolute(long index, float angle, float length) : this(index)
        {
            Angle = angle;
            Length = length;
        }

        public InstructionNodeAbsolute(InstructionNodeAbsolute source)
        {
            Index = source.Index;
            ParentIndex = source.ParentIndex;
            Parent = source.Parent;
            Closed = source.Closed;
            Position = source.Position;
            Angle = source.Angle;
            Length = source.Length;
            MaxConnectivity = source.MaxConnectivity;
            Divider = source.Divider;
        }

        public long Index { get; set; }
        public long ParentIndex { get; set; } = -1;
        public InstructionNodeAbsolute Parent { get; set; }
        /// <summary>Set once the node has grown or can grow no more.</summary>
        public bool Closed { get; set; }
        /// <summary>Where the street grown by this node ends (a seed's own point).</summary>
        public Vector2d Position { get; set; }
        public float Angle { get; set; }
        public float Length { get; set; }
        /// <summary>How many streets may meet at this node's point.</summary>
        public int MaxConnectivity { get; set; }
        /// <summary>Which quarter of a wide free angle the street takes; -1 until drawn.</summary>
        public int Divider { get; set; } = -1;
    }
}
