/*
 * Prepares and runs a Baswaq conversion for a grid input file of a variant, then builds rooster
 * feature classes from the result. The constructor first reads the input path as a SWAN
 * definition. When that definition is valid, the RGF name comes from it, or is left empty for grid
 * types other than RGF; otherwise the path is kept as a plain RGF file. Validate gathers every
 * problem into one error result. Execute picks one of three Baswaq input modes, runs the process
 * and removes the files it generated. The WriteTo methods record the RGF path, relative to the
 * variant, and the rooster flag in a list file.
 */
using System;
using System.Collections.Generic;
using ArcGIS.Core.Data;
using Baseline.Logic.Data;
using Baseline.Logic.Extensions;
using log4net;
using System.Text;
using Baseline.Logic.Enums;

namespace Baseline.Logic.Logic
{
    public class ConvertRgf
    {
        private ILog _log { get; }
        private readonly Variant _variant;
        private readonly string _rgfFileFullName;
        private readonly bool _onlyRoosmnl;
        private readonly string _outputDir;
        private readonly SwanData _swanData;
        private readonly bool _convertGrdToRgf;
        private readonly string _clippingFcPath;
        private readonly ArcGIS.Core.Geometry.Geometry _clippingGeometry;

        /// <summary>
        /// Only a valid SWAN definition survives construction; an invalid one is replaced by null,
        /// so later code can treat a non-null _swanData as valid.
        /// </summary>
        public ConvertRgf(ILog log, Variant variant, string rgfFilePath, Dictionary<string, bool> checkBoxListControlItems, FeatureClass clipFeatureClass, string convertGrdToRgf = null)
        {
            _log = log;
            _variant = variant;
            _rgfFileFullName = rgfFilePath;
            _swanData = new SwanData(_rgfFileFullName);

            //get the actual rgf file name     
            if (_swanData.IsValid())
            {
                //first get the rgf file
                _rgfFileFullName = _swanData.GridType.Equals("SwanGridTypeRGF") ? _swanData.GridFilenameRgf : string.Empty;
            }
            else
            {
                // The path is not a valid SWAN definition, so _rgfFileFullName keeps the original
                // path and is handled as a plain RGF file.
                _swanData = null;
            }

            _onlyRoosmnl = false;

            // Each entry overwrites the flag, so the result is the value of the last entry in the
            // dictionary; an empty dictionary leaves it false.
            foreach (var item in checkBoxListControlItems)
            {
                _onlyRoosmnl = item.Value;
            }

            // Output goes next to the input file, whether the input is the SWAN file or the RGF
            // file.
            _outputDir = IOHelper.FilePath(rgfFilePath);

            //check if the conversion option is grd_to_rgf
            if (_swanData != null && convertGrdToRgf != null)
            {
                // Case-insensitive, so "GRD_TO_RGF" also matches. It stays false without a valid
                // SWAN definition, which lets Execute read _swanData in the GRD branch without a
                // null check.
                _convertGrdToRgf = convertGrdToRgf.Equals("grd_to_rgf", StringComparison.InvariantCultureIgnoreCase);
            }

            if (clipFeatureClass == null)
            {
                _clippingFcPath = String.Empty;
                _clippingGeometry = null;
            }
            else
            {
                _clippingFcPath = clipFeatureClass.GetPath().LocalPath;
                // Only the first geometry of the clip feature class is kept and later passed to
                // rooster generation.
                _clippingGeometry = clipFeatureClass.GetFirstGeometry();
            }
        }

        /// <summary>
        /// Collects every failed check into one message instead of stopping at the first. It
        /// returns Passed only when nothing was appended.
        /// </summary>
        public ValidationResult Validate()
        {
            var sb = new StringBuilder();

            VariantDataHelper.CheckActiveVariant(_variant.Path);

            //check if the name of the rgf file is correct
            if (!_rgfFileFullName.Equals(string.Empty))
            {
                if (!IOHelper.FileExists(_rgfFileFullName))
                {
                    sb.AppendFormat("RGF file '{0}' does not exist{1}", _rgfFileFullName, Environment.NewLine);
                }
            }

            //check if this is a directory with a valid grid dir?
            if (!VariantDataHelper.IsRoosterDir(_variant.Path, _outputDir))
            {
                sb.AppendFormat("RGF file '{0}' is not located in a grid directory{1}. It should be located in the directory '../[variant or measure]/modellen/[modeltype]/[rooster]/..'.", _outputDir, Environment.NewLine);
            }

            if (_swanData != null)
            {
                if (!_swanData.IsValid())
                {
                    sb.AppendFormat("Swan definition file '{0}' is not valid{1}", _swanData.SwanInputFilename, Environment.NewLine);
                    // For an RGF-type SWAN file, the grid file description is appended to explain
                    // the failure.
                    if (_swanData.GridType.Equals("SwanGridTypeRGF") && !_swanData.GridFilenameDescription.Equals(string.Empty))
                    {
                        sb.AppendFormat(_swanData.GridFilenameDescription);
                    }
                }
            }

            if (sb.Length > 0)
            {
                sb.Insert(0, "Validation RGF and SWAN resulted in the following errors:\n");
                return new ValidationResult(ValidationResultType.Error, sb.ToString(), false);
            }
            return ValidationResult.Passed;
        }

        /// <summary>
        /// Returns false when Baswaq reports an error; generated files are deleted on both the
        /// failure and the success path.
        /// </summary>
        public bool Execute()
        {
            _log.Info($"Convert Rgf Function activated at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
            if (_clippingFcPath != string.Empty)
            {
                _log.Info("Clipping featureclass will be used in the process: " + _clippingFcPath);
            }
            Baswaq baswaq;
            // GRD conversion takes its grid file and extent from the SWAN definition instead of
            // the output directory and RGF name.
            if (_convertGrdToRgf)
            {
                _log.Info($"Baswaq option: conversion of GRD to RGF");
                //there was a *.swn file, so convert the grd file to an rgf file
                baswaq = new Baswaq(_log, _variant, _swanData.GridFilenameGrd);
                baswaq.CreateGrdToRgfInputfile(_swanData.GridMinMax);
            }
            else if (_swanData != null && _swanData.GridType.Equals("SwanGridTypeRectilinear"))
            {
                _log.Info($"Baswaq option: conversion of rectilinear grid");
                baswaq = new Baswaq(_log, _variant, _outputDir, _rgfFileFullName);
                baswaq.CreateRectilinearGridInputFile(_swanData.EquidistantGridDef);
            }
            else
            {
                _log.Info($"Baswaq option: conversion to RGF. Rooster files (roos*.gen) will be generated.");
                //there was no *.swn file and a normal *.rgf file
                baswaq = new Baswaq(_log, _variant, _outputDir, _rgfFileFullName);
                baswaq.CreateRgfInputFile();
            }

            bool isSea = _variant.Surface == SurfaceType.Sea;

            _log.Info("Baswaq process initiated");
            // A null or empty string means success; any other text is logged as the error.
            string error = baswaq.Execute();

            if (!string.IsNullOrEmpty(error))
            {
                baswaq.DeleteGeneratedFiles();
                _log.Error(error);
                return false;
            }

            _log.Info("Baswaq process successfully finished");

            // Rooster feature classes are made for the rectilinear and plain RGF modes, using the
            // rooster flag, the sea surface and the optional clip geometry.
            if (!_convertGrdToRgf)
            {
                baswaq.GenerateRoosterFeatureClasses(_onlyRoosmnl, isSea, _clippingGeometry);
            }
            else
            {
                _log.Info(
                    $"Baswaq option: conversion of GRD to RGF, NO RoosterFeatureclasses are created in this case");
            }

            baswaq.DeleteGeneratedFiles();
            _log.Info($"Baswaq generated files deleted in {_outputDir}");
            _log.Info($"Function successfully finished at {DateTime.Now:dd-MM-yyyy HH:mm:ss}");
            return true;
        }

        public void WriteToListFile()
        {
            WriteToListFile(false);
        }

        public void WriteToCompareListFile()
        {
            WriteToListFile(true);
        }

        /// <summary>
        /// When toCompareLijsten is true, the same two values go to the compare list instead of the
        /// normal list.
        /// </summary>
        public void WriteToListFile(bool toCompareLijsten)
        {
            var list = new[]
            {
                RelativePathAgainstVariant(_rgfFileFullName),
                _onlyRoosmnl.ToString()
            };
            VariantDataHelper.WriteRgfListFile(_variant.Path, list, toCompareLijsten);
        }

        private string RelativePathAgainstVariant(string fullPath)
        {
            // Removes every occurrence of the variant path. For example, a variant at C:\v with
            // file C:\v\modellen\a.rgf gives \modellen\a.rgf; an empty RGF name stays empty.
            return fullPath.Replace(_variant.Path, null);
        }
    }
}
