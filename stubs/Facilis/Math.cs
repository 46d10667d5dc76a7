// Stand-in for the engine's math types (see STANDIN in the README): real arithmetic, only the
// members that the demos call. Matrices are stored row by row and transform column vectors.
using System;

namespace Facilis.Graphics
{
    public struct Vector2
    {
        public float X, Y;

        public Vector2( float x, float y )
        {
            X = x;
            Y = y;
        }
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public static readonly Vector3 ZeroLength = new Vector3( 0, 0, 0 );
        public static readonly Vector3 UnitY = new Vector3( 0, 1, 0 );
        public static readonly Vector3 UnitZ = new Vector3( 0, 0, 1 );

        public Vector3( float x, float y, float z )
        {
            X = x;
            Y = y;
            Z = z;
        }

        internal float Length
        {
            get { return (float)Math.Sqrt( Dot( this, this ) ); }
        }

        public void Normalise()
        {
            this = this * ( 1.0f / Length );
        }

        internal static float Dot( Vector3 a, Vector3 b )
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        internal static Vector3 Cross( Vector3 a, Vector3 b )
        {
            return new Vector3( a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X );
        }

        public static Vector3 operator +( Vector3 a, Vector3 b )
        {
            return new Vector3( a.X + b.X, a.Y + b.Y, a.Z + b.Z );
        }

        public static Vector3 operator -( Vector3 a, Vector3 b )
        {
            return new Vector3( a.X - b.X, a.Y - b.Y, a.Z - b.Z );
        }

        public static Vector3 operator *( Vector3 v, float scale )
        {
            return new Vector3( v.X * scale, v.Y * scale, v.Z * scale );
        }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4( float x, float y, float z, float w )
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }

    public struct Color
    {
        public float R, G, B, A;

        public static readonly Color Black = new Color( 0, 0, 0, 1 );
        public static readonly Color White = new Color( 1, 1, 1, 1 );
        public static readonly Color Red = new Color( 1, 0, 0, 1 );
        public static readonly Color Green = new Color( 0, 1, 0, 1 );
        public static readonly Color Blue = new Color( 0, 0, 1, 1 );
        public static readonly Color Yellow = new Color( 1, 1, 0, 1 );

        public Color( float r, float g, float b, float a )
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public Vector4 ToVector4()
        {
            return new Vector4( R, G, B, A );
        }
    }

    public class Matrix3
    {
        internal readonly float[] M = new float[ 9 ];

        /// <summary>
        /// A rotation of angle radians about the (normalised) axis.
        /// </summary>
        public static Matrix3 FromAngleAxis( float angle, Vector3 axis )
        {
            axis.Normalise();
            float c = (float)Math.Cos( angle ), s = (float)Math.Sin( angle ), t = 1 - c;
            float x = axis.X, y = axis.Y, z = axis.Z;
            Matrix3 r = new Matrix3();
            r.M[ 0 ] = t * x * x + c; r.M[ 1 ] = t * x * y - s * z; r.M[ 2 ] = t * x * z + s * y;
            r.M[ 3 ] = t * x * y + s * z; r.M[ 4 ] = t * y * y + c; r.M[ 5 ] = t * y * z - s * x;
            r.M[ 6 ] = t * x * z - s * y; r.M[ 7 ] = t * y * z + s * x; r.M[ 8 ] = t * z * z + c;
            return r;
        }
    }

    public class Matrix4
    {
        private readonly float[] _m = new float[ 16 ];

        /// <summary>
        /// A new identity matrix each time, so a caller may change it.
        /// </summary>
        public static Matrix4 Identity
        {
            get { return Scaled( 1, 1, 1 ); }
        }

        public float this[ int index ]
        {
            get { return _m[ index ]; }
            internal set { _m[ index ] = value; }
        }

        public Vector3 Translation
        {
            set
            {
                _m[ 3 ] = value.X;
                _m[ 7 ] = value.Y;
                _m[ 11 ] = value.Z;
            }
        }

        public Matrix4 Transposed
        {
            get
            {
                Matrix4 r = new Matrix4();
                for ( int i = 0; i < 16; i++ )
                    r._m[ i ] = _m[ ( i % 4 ) * 4 + i / 4 ];
                return r;
            }
        }

        public static Matrix4 Scaled( float x, float y, float z )
        {
            Matrix4 r = new Matrix4();
            r._m[ 0 ] = x;
            r._m[ 5 ] = y;
            r._m[ 10 ] = z;
            r._m[ 15 ] = 1;
            return r;
        }

        public static Matrix4 Translated( float x, float y, float z )
        {
            Matrix4 r = Identity;
            r.Translation = new Vector3( x, y, z );
            return r;
        }

        /// <summary>
        /// A view matrix whose rows are the camera's right, up and forward axes.
        /// </summary>
        public static Matrix4 LookAt( Vector3 eye, Vector3 target, Vector3 up )
        {
            Vector3 forward = target - eye;
            forward.Normalise();
            Vector3 right = Vector3.Cross( up, forward );
            right.Normalise();
            Vector3 trueUp = Vector3.Cross( forward, right );
            Vector3[] axes = { right, trueUp, forward };
            Matrix4 r = Identity;
            for ( int row = 0; row < 3; row++ )
            {
                r._m[ row * 4 ] = axes[ row ].X;
                r._m[ row * 4 + 1 ] = axes[ row ].Y;
                r._m[ row * 4 + 2 ] = axes[ row ].Z;
                r._m[ row * 4 + 3 ] = -Vector3.Dot( axes[ row ], eye );
            }
            return r;
        }

        public static Matrix4 operator *( Matrix4 a, Matrix4 b )
        {
            Matrix4 r = new Matrix4();
            for ( int row = 0; row < 4; row++ )
                for ( int column = 0; column < 4; column++ )
                    for ( int k = 0; k < 4; k++ )
                        r._m[ row * 4 + column ] += a._m[ row * 4 + k ] * b._m[ k * 4 + column ];
            return r;
        }

        public static Matrix4 operator *( Matrix4 a, Matrix3 b )
        {
            Matrix4 r = Identity;
            for ( int i = 0; i < 9; i++ )
                r._m[ ( i / 3 ) * 4 + i % 3 ] = b.M[ i ];
            return a * r;
        }
    }
}
