/// <summary>
/// Generic array helpers. Each returns a newly allocated array and leaves its inputs unchanged, and
/// the discard helpers are thin wrappers over the range copy.
/// </summary>
public class ArrayUtil
{
    // [a, b]
    public T[] Join<T>( T[] a, T[] b )
    {
        T[] join = new T[a.Length + b.Length];
        int currentIndex = 0;
        for ( int i = 0; i < a.Length; ++i )
        {
            join[currentIndex++] = a[i];
        }
        for ( int i = 0; i < b.Length; ++i )
        {
            join[currentIndex++] = b[i];
        }
        return join;
    }

    /// <summary>
    /// Copies the half-open range [start, end) from a, so Sub([a, b, c, d], 1, 3) gives [b, c];
    /// start equal to end gives an empty array.
    /// </summary>
    public T[] Sub<T>( T[] a, int start, int end )
    {
        int length = end - start;
        T[] subset = new T[length];
        for ( int i = 0; i < length; ++i )
        {
            subset[i] = a[i + start];
        }
        return subset;
    }

    public T[] DiscardFirst<T>( T[] a )
    {
        return Sub( a, 1, a.Length );
    }

    public T[] DiscardLast<T>( T[] a )
    {
        return Sub( a, 0, a.Length - 1 );
    }
}
