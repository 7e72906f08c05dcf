// Stand-in for ArcObjects namespace ESRI.ArcGIS.CartoUI: only the types and members the project's code calls.
using System;
using System.Linq;

namespace ESRI.ArcGIS.CartoUI
{
    /// <summary>Class breaks of a histogram; the stand-in gives equal-interval breaks over the values.</summary>
    public partial class NaturalBreaksClass
    {
        public object ClassBreaks { get; private set; }

        public void Classify(object doubleArrayValues, object longArrayFrequencies, ref int numClasses)
        {
            var values = (double[])doubleArrayValues;
            if (values.Length == 0) { ClassBreaks = new double[0]; return; }
            double min = values.Min(), max = values.Max();
            int n = numClasses;
            ClassBreaks = Enumerable.Range(0, n + 1).Select(i => min + (max - min) * i / n).ToArray();
        }
    }
}
