/// <summary>
/// Hashes a string with 32-bit FNV-1a, one UTF-16 character at a time; a null string hashes to
/// zero.
/// </summary>
internal sealed class FnvHasher
{
    internal static uint ComputeHash(string value)
    {
        uint hash = 0;
        if (value != null)
        {
            hash = 2166136261u;
            for (int i = 0; i < value.Length; i++)
            {
                hash = (value[i] ^ hash) * 16777619u;
            }
        }
        return hash;
    }
}
