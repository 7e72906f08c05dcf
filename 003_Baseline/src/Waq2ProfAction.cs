using System;

namespace Baseline
{
    /// <summary>
    /// Enum with actions for the Waq2Prof Tool
    /// </summary>
    public enum Waq2ProfAction
    {
        /// <summary>
        /// Use an existing vMatrix.nc file
        /// </summary>
        UseVmatrix,

        /// <summary>
        /// Generate the vMatrix.nc file
        /// </summary>
        GenerateVmatrix,

        /// <summary>
        /// Abord 
        /// </summary>
        Abord,

        /// <summary>The roughness dialog's names for these: nothing to do; a matrix present and confirmed; none yet, made from SOBEK.</summary>
        None = Abord,
        Overwrite = UseVmatrix,
        Sobek = GenerateVmatrix
    }
}
