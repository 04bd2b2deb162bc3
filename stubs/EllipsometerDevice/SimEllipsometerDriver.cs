// Stand-in for the ellipsometer (SE, SR and SWE heads) and its driver: the proxy creates it by class name
// as its EllipsometerDriverInterface. It reads its samples from Recipes/ and its OCD libraries from OCD/ in
// the current directory, and computes spectra from a sample's layers with the thin-film reflection formulas.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Text;
using TALTALOR.Common.Base;
using TALTALOR.Common.Equipment;

namespace EllipsometerDevice
{
    public class SimEllipsometerDriver : EllipsometerDriverInterface
    {
        // The device's specs.
        private const int PixelCount = 2048;
        private const double FirstWavelength = 190;
        private const double LastWavelength = 1000;
        private const double IncidenceAngle = 65;
        private const double LampCountsPerSecond = 60000;
        private const double OptimalCounts = 50000;
        private const int MultiTimesShots = 4;

        // The buffers the proxy hands in.
        private const int NameSize = 100;
        private const int ReportSize = 2048;
        private const int AxisNameSize = 64;
        private const int AxisTextSize = 256;

        // The device's error codes.
        private const int NotConnectedCode = 2001;
        private const int UnknownRecipeCode = 2002;
        private const int NoSampleCode = 2003;
        private const int NotMeasuredCode = 2004;
        private const int UnknownLibraryCode = 2005;
        private const int NoLibraryCode = 2006;
        private const int BadMeasureTypeCode = 2007;

        private bool mConnected;
        private SEState mState = SEState.Connected;
        private bool mProbeInstalled = true;
        private bool mMultiTimesMode;
        private int mMeasureType;
        private double mMeasureTime;
        private readonly Dictionary<int, int> mFilterLevels = new Dictionary<int, int>();
        private Sample mSample;
        private double[][] mMeasured;
        private List<KeyValuePair<string, double>> mLibrary;

        public double DefaultMeasureTime { get; set; }

        #region Connection and state

        public void ConnectServer()
        {
            mConnected = true;
            mState = SEState.Connected;
        }

        public void DisconnectServer()
        {
            Check();
            mConnected = false;
        }

        public SEState Status()
        {
            Check();
            return mState;
        }

        public int EllipsometerInitializeSuper()
        {
            Check();
            mMeasureTime = DefaultMeasureTime;
            mState = SEState.Ready;
            return 0;
        }

        public int EllipsometerTerminateSuper()
        {
            Check();
            mState = SEState.Connected;
            return 0;
        }

        public int EllipsometerInstallProbeSuper(bool bInstall)
        {
            Check();
            mProbeInstalled = bInstall;
            return 0;
        }

        #endregion

        #region Recipes

        public IList<string> ListRecipes()
        {
            Check();
            return Directory.GetFiles("Recipes").Select(Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal).ToList();
        }

        public void LoadRecipe(string recipeName)
        {
            Check();
            string path = Path.Combine("Recipes", recipeName);
            if (!File.Exists(path))
            {
                throw new DeviceException(UnknownRecipeCode, "Unknown recipe " + recipeName);
            }

            Sample sample = new Sample { Name = recipeName };
            foreach (string line in File.ReadAllLines(path))
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }

                switch (words[0])
                {
                    case "Ambient":
                        sample.Ambient = words[1];
                        break;
                    case "Layer":
                        sample.Layers.Add(new Layer { Material = words[1], Thickness = Number(words[2]), N = new Complex(Number(words[3]), -Number(words[4])) });
                        break;
                    case "Substrate":
                        sample.Substrate = new Layer { Material = words[1], N = new Complex(Number(words[2]), -Number(words[3])) };
                        break;
                }
            }

            mSample = sample;
        }

        public int RunRecipe(string recipeName)
        {
            LoadRecipe(recipeName);
            mMeasured = Spectrum();
            return 0;
        }

        #endregion

        #region Intensity and spectrometer

        public string GetAlign(bool bInMeasurement)
        {
            Check();
            return Intensity(bInMeasurement ? mMeasureTime : DefaultMeasureTime).ToString();
        }

        public void GetOptimizeIntensity()
        {
            Check();
            mMeasureTime *= OptimalCounts / Intensity(mMeasureTime);
        }

        public int EllipsometerGetWavePixelSizeSuper(ref int nWavePixelSize)
        {
            Check();
            nWavePixelSize = PixelCount;
            return 0;
        }

        public int EllipsometerGetWavelengthSuper(ref float fWavelength)
        {
            Check();
            Write(ref fWavelength, Wavelengths().Select(x => (float)x).ToArray());
            return 0;
        }

        public int EllipsometerGetRealTimeSpectrumSuper(ref float fIntensity)
        {
            Check();
            double counts = Intensity(mMeasureTime);
            Write(ref fIntensity, Spectrum()[2].Select(x => (float)(counts * x)).ToArray());
            return 0;
        }

        public int EllipsometerGetAverageIntensitySuper(ref double dAvgIntensity)
        {
            Check();
            dAvgIntensity = Intensity(mMeasureTime);
            return 0;
        }

        #endregion

        #region Calibrations

        public int EllipsometerCalibrationIncidentAngleSuper(ref double dMSEIncidentAngle)
        {
            Check();
            dMSEIncidentAngle = Noise();
            return 0;
        }

        public int EllipsometerSystemCalibrationSuper(ref double dMSE)
        {
            Check();
            dMSE = Noise();
            return 0;
        }

        public string SingleRotate_SystemCalibration()
        {
            Check();
            return Noise().ToString();
        }

        public int FilmThicknessDarkSampleCalibrationSuper()
        {
            Check();
            return 0;
        }

        public int FilmThicknessStandardSampleCalibrationSuper()
        {
            Check();
            return 0;
        }

        public int MeasureStandardSample(int i30nmor100nm)
        {
            Check();
            return 0;
        }

        #endregion

        #region Measurement

        public int GetMeasurementSpectrum()
        {
            Check();
            mMeasured = Spectrum();
            return 0;
        }

        public int EllipsometerGetMeasurementSpectrumSuper(ref double dPsi, ref double dDelta, ref double dReflectivity)
        {
            Check();
            mMeasured = Spectrum();
            Write(ref dPsi, mMeasured[0]);
            Write(ref dDelta, mMeasured[1]);
            Write(ref dReflectivity, mMeasured[2]);
            return 0;
        }

        public int EllipsometerGetAllSpectrum(ref int nXSize, ref byte cXName, ref float[] fxValues, ref byte cYNames, ref byte cYLineTypes, ref byte cYValueAxis, ref byte cYValueSize, ref float[] fyValues)
        {
            Check();
            double[][] measured = Measurement();
            nXSize = PixelCount;
            WriteText(ref cXName, "Wavelength", AxisNameSize);
            fxValues = Wavelengths().Select(x => (float)x).ToArray();
            WriteText(ref cYNames, "Psi,Delta,Reflectivity", AxisTextSize);
            WriteText(ref cYLineTypes, "Line,Line,Line", AxisTextSize);
            WriteText(ref cYValueAxis, "Left,Right,Left", AxisTextSize);
            WriteText(ref cYValueSize, string.Join(",", measured.Select(x => x.Length)), AxisTextSize);
            fyValues = measured.SelectMany(x => x).Select(x => (float)x).ToArray();
            return 0;
        }

        public int SaveSpectrumFile(double dRotation, double dGOF, string sSpectrumFileName)
        {
            Check();
            double[][] measured = Measurement();
            double[] wavelengths = Wavelengths();
            List<string> lines = new List<string> { string.Format("Rotation {0} GOF {1}", dRotation, dGOF), "Wavelength Psi Delta Reflectivity" };
            lines.AddRange(wavelengths.Select((x, i) => string.Format("{0} {1} {2} {3}", x, measured[0][i], measured[1][i], measured[2][i])));
            File.WriteAllLines(sSpectrumFileName, lines);
            return 0;
        }

        #endregion

        #region Sample and data analysis

        public string GetSampleThickness()
        {
            Check();
            if (mMeasured == null)
            {
                return "No sample measured";
            }

            double mse = Mse();
            return string.Join("=", new[] { Gof(mse), mse }.Concat(CurrentSample().Layers.Select(x => x.Thickness)));
        }

        public int GetSampleLayersOriginal(ref int iLayers)
        {
            Check();
            iLayers = CurrentSample().Layers.Count;
            return 0;
        }

        public string GetSampleLayerThickAndMaterialOriginal(int iLayer, ref double dThickness)
        {
            Check();
            Layer layer = CurrentSample().Layers.ElementAtOrDefault(iLayer);
            if (layer == null)
            {
                return null;
            }

            dThickness = layer.Thickness;
            return layer.Material;
        }

        public int GetLayerMaterialConstantForSingleWave(int iLayer, double dWaveLength, ref double dNConstant, ref double dKConstant)
        {
            Check();
            Layer layer = CurrentSample().Layers[iLayer];
            dNConstant = layer.N.Real;
            dKConstant = -layer.N.Imaginary;
            return 0;
        }

        public int DataAnalysis_GetProfileReportparamSuper(ref byte cReportParam)
        {
            Check();
            List<Layer> layers = CurrentSample().Layers;
            string entry = string.Format(CultureInfo.InvariantCulture, ";NK,{0},{1}", (FirstWavelength + LastWavelength) / 2, IncidenceAngle);
            WriteText(ref cReportParam, layers.Count + string.Concat(layers.Select(x => entry)), ReportSize);
            return 0;
        }

        public int DataAnalysisGetSampleProfileSuper(ref byte cProfilename)
        {
            Check();
            WriteText(ref cProfilename, CurrentSample().Name, NameSize);
            return 0;
        }

        public int DataAnalysisSetSampleProfileSuper(string pcarrProfilename)
        {
            LoadRecipe(pcarrProfilename);
            return 0;
        }

        public int DataAnalysisGetSampleLayersSuper(ref int nProfilelayers)
        {
            return GetSampleLayersOriginal(ref nProfilelayers);
        }

        public int DataAnalysisGetSampleLayerThicknessSuper(int iLayer, ref double dThickness)
        {
            Check();
            dThickness = CurrentSample().Layers[iLayer].Thickness;
            return 0;
        }

        public int DataAnalysisGetSampleLayerMaterialSuper(int iLayer, ref byte cLayerMaterialName)
        {
            Check();
            WriteText(ref cLayerMaterialName, CurrentSample().Layers[iLayer].Material, NameSize);
            return 0;
        }

        public int DataAnalysisGetSampleSubstrateMaterialSuper(ref byte cSubstrateMaterialName)
        {
            Check();
            WriteText(ref cSubstrateMaterialName, CurrentSample().Substrate.Material, NameSize);
            return 0;
        }

        public int DataAnalysisGetSampleAmbientMaterialSuper(ref byte cAmbientMaterialName)
        {
            Check();
            WriteText(ref cAmbientMaterialName, CurrentSample().Ambient, NameSize);
            return 0;
        }

        public int DataAnalysisGetLayerMaterialConstantSuper(int iLayer, ref double dNConstant, ref double dKConstant, ref double dSubIndex)
        {
            Check();
            Sample sample = CurrentSample();
            Layer layer = sample.Layers[iLayer];
            Write(ref dNConstant, Enumerable.Repeat(layer.N.Real, PixelCount).ToArray());
            Write(ref dKConstant, Enumerable.Repeat(-layer.N.Imaginary, PixelCount).ToArray());
            Write(ref dSubIndex, Enumerable.Repeat(sample.Substrate.N.Real, PixelCount).ToArray());
            return 0;
        }

        public int DataAnalysisGetSimulateSpectrumSuper(ref double dPsiSpectrum, ref double dDeltaSpectrum, ref double dMeasSpectrum, ref double dMSESpectrum, ref double dWavelengths)
        {
            Check();
            double[][] simulated = Spectrum();
            Write(ref dPsiSpectrum, simulated[0]);
            Write(ref dDeltaSpectrum, simulated[1]);
            Write(ref dMeasSpectrum, Measurement()[0]);
            dMSESpectrum = Mse();
            dWavelengths = PixelCount;
            return 0;
        }

        public int DataAnalysisGetProfileParamStatusSuper(int nType, ref bool bEnabled, ref double dInfo)
        {
            Check();
            bEnabled = GetFliterControlLevel(1) >= 0;
            dInfo = mMeasureType;
            return 0;
        }

        /// <summary>
        /// Fits ln(y) = a + b x + c x^2 to the points, weighted by y^2 (the logarithm of a Gaussian is a parabola),
        /// and answers the Gaussian's centre, -b / 2c, solving the normal equations by Cramer's rule.
        /// </summary>
        public string LMGaussianCalc(double[] vXdata, double[] vYdata, int vPoints)
        {
            Check();
            double[][] normal = { new double[3], new double[3], new double[3] };
            double[] right = new double[3];
            for (int i = 0; i < vPoints; i++)
            {
                if (vYdata[i] <= 0)
                {
                    continue;
                }

                double weight = vYdata[i] * vYdata[i];
                double[] powers = { 1, vXdata[i], vXdata[i] * vXdata[i] };
                for (int row = 0; row < 3; row++)
                {
                    for (int column = 0; column < 3; column++)
                    {
                        normal[row][column] += weight * powers[row] * powers[column];
                    }

                    right[row] += weight * powers[row] * Math.Log(vYdata[i]);
                }
            }

            Func<int, double> replaced = k => Determinant(normal.Select((row, r) => row.Select((value, c) => c == k ? right[r] : value).ToArray()).ToArray());
            return (-replaced(1) / (2 * replaced(2))).ToString();
        }

        #endregion

        #region Settings

        public int EllipsometerSetMeasureType(int nMeasureType)
        {
            Check();
            if (nMeasureType < 0 || nMeasureType > 2)
            {
                return BadMeasureTypeCode;
            }

            mMeasureType = nMeasureType;
            return 0;
        }

        public int SetFliterControlLevel(int nFilterIndex, int iNum)
        {
            Check();
            mFilterLevels[nFilterIndex] = iNum;
            return 0;
        }

        public int GetFliterControlLevel(int nFilterIndex)
        {
            Check();
            int level;
            return mFilterLevels.TryGetValue(nFilterIndex, out level) ? level : -1;
        }

        public int SetMeasureTime(double dMeasureTime)
        {
            Check();
            mMeasureTime = dMeasureTime;
            return 0;
        }

        public int SetTriggerMode(bool bMultiTimesMode)
        {
            Check();
            mMultiTimesMode = bMultiTimesMode;
            return 0;
        }

        #endregion

        #region OCD

        public int LoadOCLibrary(string libraryName)
        {
            Check();
            string path = Path.Combine("OCD", libraryName);
            if (!File.Exists(path))
            {
                return UnknownLibraryCode;
            }

            mLibrary = File.ReadAllLines(path)
                .Select(x => x.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .Where(x => x.Length == 2)
                .Select(x => new KeyValuePair<string, double>(x[0], Number(x[1])))
                .ToList();
            return 0;
        }

        public void OCDSimulateSpectrum(double azimuthAngle, ref double dMSE, ref double dGOF)
        {
            Check();
            Library();
            dMSE = Mse();
            dGOF = Gof(dMSE);
        }

        public void GetOCDValue(double dAzimuthAngle, string sSpectrumFileName, ref double dMSE, ref double dGOF, ref List<string> parameterNames, ref List<double> parameterValues)
        {
            Check();
            List<KeyValuePair<string, double>> library = Library();
            parameterNames = library.Select(x => x.Key).ToList();
            parameterValues = library.Select(x => x.Value).ToList();
            dMSE = Mse();
            dGOF = Gof(dMSE);
        }

        public int BeginGetSimulate(int nSEType, double dAzmuthAngle)
        {
            Check();
            Library();
            return 0;
        }

        #endregion

        #region Model

        private void Check()
        {
            if (!mConnected)
            {
                throw new DeviceException(NotConnectedCode, "The ellipsometer server is not connected.");
            }
        }

        private Sample CurrentSample()
        {
            if (mSample == null)
            {
                throw new DeviceException(NoSampleCode, "No sample loaded.");
            }

            return mSample;
        }

        private double[][] Measurement()
        {
            if (mMeasured == null)
            {
                throw new DeviceException(NotMeasuredCode, "No sample measured.");
            }

            return mMeasured;
        }

        private List<KeyValuePair<string, double>> Library()
        {
            if (mLibrary == null)
            {
                throw new DeviceException(NoLibraryCode, "No OCD library loaded.");
            }

            return mLibrary;
        }

        /// <summary>
        /// Counts the head in use collects in the measure time: its band-pass filter (index 2 for SE and SWE,
        /// 3 for SR) divides the lamp's counts by one more than its level; without the probe no light arrives.
        /// </summary>
        private double Intensity(double measureTime)
        {
            int level = Math.Max(GetFliterControlLevel(mMeasureType == 1 ? 3 : 2), 0);
            return mProbeInstalled ? LampCountsPerSecond * measureTime / (1 + level) : 0;
        }

        /// <summary>
        /// Shot noise: the relative variance of the counts collected, over several shots in multi-times trigger mode.
        /// </summary>
        private double Noise()
        {
            return 1 / (Intensity(mMeasureTime) * (mMultiTimesMode ? MultiTimesShots : 1));
        }

        /// <summary>
        /// Mean square difference of psi and delta between the measured spectrum and the current sample's model.
        /// </summary>
        private double Mse()
        {
            double[][] measured = Measurement();
            double[][] model = Spectrum();
            return Enumerable.Range(0, PixelCount).Average(i => (Math.Pow(measured[0][i] - model[0][i], 2) + Math.Pow(measured[1][i] - model[1][i], 2)) / 2);
        }

        private static double Gof(double mse)
        {
            return 1 / (1 + mse);
        }

        private static double[] Wavelengths()
        {
            return Enumerable.Range(0, PixelCount).Select(i => FirstWavelength + (LastWavelength - FirstWavelength) * i / (PixelCount - 1)).ToArray();
        }

        /// <summary>
        /// Psi and delta (degrees) and reflectivity of the current sample at each wavelength.
        /// </summary>
        private double[][] Spectrum()
        {
            Sample sample = CurrentSample();
            double[][] spectrum = { new double[PixelCount], new double[PixelCount], new double[PixelCount] };
            double[] wavelengths = Wavelengths();
            for (int i = 0; i < PixelCount; i++)
            {
                Complex rp;
                Complex rs;
                Reflection(sample, wavelengths[i], out rp, out rs);
                spectrum[0][i] = Math.Atan(rp.Magnitude / rs.Magnitude) * 180 / Math.PI;
                spectrum[1][i] = (rp / rs).Phase * 180 / Math.PI;
                spectrum[2][i] = (rp.Magnitude * rp.Magnitude + rs.Magnitude * rs.Magnitude) / 2;
            }

            return spectrum;
        }

        /// <summary>
        /// Reflection coefficients of the layer stack (ambient index 1, complex indices n - ik), built up from the
        /// substrate with the Airy formula r = (r_ij + r e^-2ib) / (1 + r_ij r e^-2ib) for each layer.
        /// </summary>
        private static void Reflection(Sample sample, double wavelength, out Complex rp, out Complex rs)
        {
            List<Complex> n = new List<Complex> { 1 };
            n.AddRange(sample.Layers.Select(x => x.N));
            n.Add(sample.Substrate.N);
            Complex sine = Math.Sin(IncidenceAngle * Math.PI / 180);
            Complex[] cosine = n.Select(x => Complex.Sqrt(1 - sine * sine / (x * x))).ToArray();
            rp = 0;
            rs = 0;
            for (int j = n.Count - 1; j > 0; j--)
            {
                Complex upper = n[j - 1] * cosine[j - 1];
                Complex lower = n[j] * cosine[j];
                Complex interfaceS = (upper - lower) / (upper + lower);
                Complex interfaceP = (n[j] * cosine[j - 1] - n[j - 1] * cosine[j]) / (n[j] * cosine[j - 1] + n[j - 1] * cosine[j]);
                Complex phase = j == n.Count - 1 ? 0 : Complex.Exp(-4 * Math.PI * Complex.ImaginaryOne * lower * sample.Layers[j - 1].Thickness / wavelength);
                rs = (interfaceS + rs * phase) / (1 + interfaceS * rs * phase);
                rp = (interfaceP + rp * phase) / (1 + interfaceP * rp * phase);
            }
        }

        private static double Determinant(double[][] m)
        {
            return m[0][0] * (m[1][1] * m[2][2] - m[1][2] * m[2][1])
                - m[0][1] * (m[1][0] * m[2][2] - m[1][2] * m[2][0])
                + m[0][2] * (m[1][0] * m[2][1] - m[1][1] * m[2][0]);
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the values into the caller's buffer from its first element on.
        /// </summary>
        private static void Write<T>(ref T first, T[] values)
        {
            values.CopyTo(MemoryMarshal.CreateSpan(ref first, values.Length));
        }

        /// <summary>
        /// Writes the text into the caller's byte buffer of the given size, cut to leave a terminating zero.
        /// </summary>
        private static void WriteText(ref byte first, string text, int size)
        {
            byte[] bytes = Encoding.Default.GetBytes(text);
            Write(ref first, bytes.Take(size - 1).Append((byte)0).ToArray());
        }

        private class Layer
        {
            public string Material;
            public double Thickness;
            public Complex N;
        }

        private class Sample
        {
            public string Name;
            public string Ambient;
            public List<Layer> Layers = new List<Layer>();
            public Layer Substrate;
        }

        #endregion
    }
}
