/*
 * Two-value enum with stored values X86 = 0 and X64 = 1.
 */
namespace GalsaRio.Infrastructure
{
    public enum Bitness
    {
        X86 = 0,
        X64 = 1,
    }
}
