/*
 * Three public int fields; each starts at zero in a default-constructed struct.
 */
namespace NorreLix
{
    public struct KeyWordStats
    {
        public int FirstPosition;
        public int SecondPosition;
        public int Count;
    }
}
