namespace Sysatro.Dorvoza.ModSim
{
    /// <summary>
    /// Members take values 0 to 9 in declaration order, so inserting or reordering changes stored
    /// or cast numbers.
    /// </summary>
    public enum OutType
    {
        Norm,   /* Normal */
        PreOn,  /* Pre-Stimulus ON/OFF */
        PostOn, /* Post-Stimulus ON/OFF */
        PreOff, /* Pre-Stimulus OFF/ON */
        PostOff,/* Post-Stimulus OFF/ON */
        Max,    /* Maximum value */
        Min,    /* Minimum value */
        Obs,    /* System Observable */
        Up,    /* Pressure going UP */
        Down,    /* Pressure going Down */
    }
}
