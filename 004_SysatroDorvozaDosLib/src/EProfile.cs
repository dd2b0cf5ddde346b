/*
 * Declares two enumerations; the shown code gives them no behavior.
 */
namespace Sysatro.Dorvoza.DosLib
{
    public enum EProfErr
    {
        NO,
        SD,
        CI
    };

    public enum EProfDoseUnit
    {
        FLAT,
        BW,
        BSA,
    };
}
