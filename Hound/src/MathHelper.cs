/*
 * Small numeric helpers for clamping, linear interpolation and its inverse, and wrapping a value
 * into a range, each in int and float forms.
 */
namespace Hound
{
    public static class MathHelper
    {
        public static int Saturation( int current, int add, int min, int max )
        {
            return Clamp( current + add, min, max );
        }
        public static float Saturation( float current, float add, float min, float max )
        {
            return Clamp( current + add, min, max );
        }

        public static int Lerp( int value1, int value2, float amount )
        {
            // The cast truncates toward zero: Lerp(0, 10, 0.25f) gives 2 and Lerp(0, -10, 0.25f)
            // gives -2.
            return (int)( value1 + ( value2 - value1 ) * amount );
        }
        public static float Lerp( float value1, float value2, float amount )
        {
            return value1 + ( value2 - value1 ) * amount;
        }

        public static float Amount( int value1, int value2, int lerp )
        {
            // Inverse of Lerp: Amount(10, 20, 15) is 0.5. Equal endpoints divide by zero in float,
            // giving infinity or NaN rather than an exception.
            return (float)( lerp - value1 ) / (float)( value2 - value1 );
        }
        public static float Amount01( int value1, int value2, int lerp )
        {
            return Clamp01( (float)( lerp - value1 ) / (float)( value2 - value1 ) );
        }
        public static float Amount( float value1, float value2, float lerp )
        {
            return ( lerp - value1 ) / ( value2 - value1 );
        }
        public static float Amount01( float value1, float value2, float lerp )
        {
            return Clamp01( ( lerp - value1 ) / ( value2 - value1 ) );
        }

        public static int Clamp( int n, int min, int max )
        {
            // A NaN fails both comparisons and is returned unchanged, so Amount01 passes NaN
            // through.
            if( n <= min ){ return min; }
            if( n >= max ){ return max; }
            return n;
        }
        public static float Clamp( float n, float min, float max )
        {
            if( n <= min ){ return min; }
            if( n >= max ){ return max; }
            return n;
        }
        public static float Clamp01( float n )
        {
            return MathHelper.Clamp( n, 0, 1 );
        }

        public static int Repeat( int n, int min, int max )
        {
            int len = max - min;
            // Wraps into [min, max) with max excluded: Repeat(12, 0, 10) is 2, and Repeat(-3, 0,
            // 10) gives remainder -3, shifted by len to 7. An empty range returns min.
            int num = ( len == 0 ) ? 0 : ( n - min ) % len;
            return min + ( num >= 0 ? num : num + len );
        }
        public static float Repeat( float n, float min, float max )
        {
            float len = max - min;
            float num = ( len == 0f ) ? 0 : ( n - min ) % len;
            return min + ( num >= 0 ? num : num + len );
        }
    }
}
