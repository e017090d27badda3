/*
 * Represents one of eight directions in 45-degree steps as a value from 0 to 7, which the
 * DirectionValue setter keeps in range. A static table maps each value to a one-step grid offset,
 * and the sine and cosine of each value are cached. Turning, inverting and arithmetic only add to
 * the value and let the setter wrap it. Equality and hashing use the value alone.
 */
using System;

public class Direction45
{
    public static MapPoint[] deltas;
    public static float radians45;
    private static float[] cos;
    private static float[] sin;
    private int directionValue;

    public Direction45 ()
    {
        DirectionValue = 0;
    }

    public Direction45 (int direction)
    {
        DirectionValue = direction;
    }

    static Direction45 ()
    {
        // The index order starts with (0,-1) at 0, and each step adds 45 degrees, passing (1,0) at
        // 2, (0,1) at 4 and (-1,0) at 6.
        deltas = new MapPoint[] {
            new MapPoint (0, -1, 0, 0),
            new MapPoint (1, -1, 0, 0), 
            new MapPoint (1, 0, 0, 0), 
            new MapPoint (1, 1, 0, 0),
            new MapPoint (0, 1, 0, 0),
            new MapPoint (-1, 1, 0, 0), 
            new MapPoint (-1, 0, 0, 0), 
            new MapPoint (-1, -1, 0, 0)
        };

        radians45 = (float)(Math.PI / 4.0);
        cos = new float[8];
        sin = new float[8];
        for (int i = 0; i < 8; i++) {
            cos [i] = (float)Math.Cos (radians45 * i);
            sin [i] = (float)Math.Sin (radians45 * i);
        }
    }

    public static Direction45 FromDelta (MapPoint delta)
    {
        // Returns null when the delta is not one of the eight unit offsets, such as (2,0);
        // ApproximateDelta can reduce such a delta first.
        int index = Array.IndexOf (deltas, delta);
        if (index == -1)
            return null;
        return new Direction45 (index);
    }

    public static MapPoint ApproximateDelta (MapPoint delta)
    {
        // Clamps each axis to the range -1 to 1, so (3,-5) becomes (1,-1).
        return new MapPoint (Math.Min (Math.Max (delta.X, -1), 1), Math.Min (Math.Max (delta.Y, -1), 1), 0, 0);
    }

    public int DirectionValue {
        get {
            return directionValue;
        }
        set {
            // The C# remainder keeps the sign, so -1 stays -1 and is then lifted to 7, while 10
            // becomes 2.
            directionValue = value % 8;
            if (directionValue < 0) {
                directionValue += 8;
            }
        }
    }

    public MapPoint Delta {
        get { return deltas [directionValue]; }
    }

    public bool IsDiagonal {
        // The odd values are the diagonal offsets.
        get { return DirectionValue % 2 == 1; }
    }

    public void TurnAntiClockWise (int degrees45)
    {
        DirectionValue -= degrees45;
    }

    public void TurnClockwise (int degrees45)
    {
        DirectionValue += degrees45;
    }

    public void Invert ()
    {
        // Adding 4 turns the direction by 180 degrees, so 6 becomes 2.
        DirectionValue += 4;
    }

    public float Radians {
        get { return DirectionValue * radians45; }
    }

    public float Sin {
        get { return sin [DirectionValue]; }
    }

    public float Cos {
        get { return cos [DirectionValue]; }
    }

    public override bool Equals (object obj)
    {
        Direction45 other = obj as Direction45;
        if (other == null)
            return base.Equals (obj);
        return other.DirectionValue == DirectionValue;
    }

    public override int GetHashCode ()
    {
        return DirectionValue;
    }

    public override string ToString ()
    {
        return directionValue.ToString ();
    }

    public static Direction45 Parse (string direction)
    {
        return new Direction45 (int.Parse (direction));
    }

    public int DistanceFrom(Direction45 b) {
        int a2 = Math.Min (this.directionValue, b.directionValue);
        int b2 = Math.Max (this.directionValue, b.directionValue);
        // Takes the short way round: for 1 and 7 the gap of 6 exceeds 4, so 1 becomes 9 and the
        // result is 2.
        if (b2 - a2 > 4) {
            a2 += 8;
        }

        return Math.Abs (b2 - a2);
    }

    public static bool operator== (Direction45 a, Direction45 b)
    {
        // The casts to object stop this operator from calling itself recursively.
        if ((object)a == null) {
            return (object)b == null;
        }
        return a.Equals (b);
    }

    public static bool operator!= (Direction45 a, Direction45 b)
    {
        return !(a == b);
    }

    public static Direction45 operator+ (Direction45 a, Direction45 b)
    {
        // Sums wrap through the setter, so 6 plus 3 gives 1.
        return new Direction45 (a.DirectionValue + b.DirectionValue);
    }

    public static Direction45 operator- (Direction45 a, Direction45 b)
    {
        return new Direction45 (a.DirectionValue - b.DirectionValue);
    }
}
