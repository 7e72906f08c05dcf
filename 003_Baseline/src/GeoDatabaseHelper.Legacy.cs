namespace Baseline
{
    public partial class GeoDatabaseHelper
    {
        /// <summary>
        /// The folder trees every path lookup here goes through, built once as the older extension's start built them
        /// (the built extension starts the newer VariantDataHelper only).
        /// </summary>
        static GeoDatabaseHelper()
        {
            InitVariantDataStructure();
            InitWaquaDelft3dSwanSchematization();
            InitSobekSchematization();
        }
    }
}
