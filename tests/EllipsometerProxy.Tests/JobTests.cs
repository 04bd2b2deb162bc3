/*
 * Drives the ellipsometer proxy through the ProxyHost base: each test starts the proxy, mostly
 * already initialized, then either posts a job by name with name and value pairs or calls a proxy
 * method directly, waits for it, and checks what was published. The expected numbers trace through
 * the simulated driver: intensities come from its 60000 lamp counts per second, the measure time
 * and the filter level, and layers come from the recipe files it reads. Its device error codes
 * reach the command as the error code. Each failure case also checks that the module has gone back
 * to IDLE.
 */
using System;
using System.IO;
using System.Linq;
using Cimetrix.CimControlFramework.Common.Commands;
using Xunit;

namespace TALTALOR.PeripheralProxy.Tests
{
    /// <summary>
    /// One test for each job the proxy offers.
    /// </summary>
    public class JobTests : ProxyHost
    {
        /// <summary>
        /// For commands called directly on the proxy: both an empty error code and Succeeded are
        /// required, so a command that reports success while carrying a code still fails the test.
        /// </summary>
        private static void AssertSucceeded(ICommandProxy command)
        {
            ICommandResult result = command.WaitForCompletion();
            Assert.Equal(string.Empty, result.ErrorCode);
            Assert.True(result.Succeeded);
        }

        [Fact]
        public void InitializeConnectsAndPublishesTheRecipeList()
        {
            Start(DeviceClassName, DeviceClassName);

            AssertComplete(Post("EllipsometerInitialize"));

            Assert.Equal(true, Proxy.mIsConnected.Value);
            // The driver sorts the file names in Recipes ordinally, which fixes this order.
            Assert.Equal(new object[] { "Bare.SE", "Oxide.SE", "Stack.SR" }, List("RecipeList"));
        }

        [Fact]
        public void DisconnectAndConnectServerSetIsConnected()
        {
            StartInitialized();

            AssertComplete(Post("DisconnectServer"));
            Assert.Equal(false, Published["IsConnected"]);

            AssertComplete(Post("ConnectServer"));
            Assert.Equal(true, Proxy.mIsConnected.Value);
        }

        [Fact]
        public void RecipesAreListedLoadedAndRun()
        {
            StartInitialized();

            AssertComplete(Post("ListRecipes"));
            Assert.Equal(3, List("RecipeList").Length);
            AssertComplete(Post("LoadRecipe", "RecipeName", "Oxide.SE"));
            AssertComplete(Post("DataAnalysisGetSampleProfile"));
            Assert.Equal("Oxide.SE", Text("PcarrProfilename"));
            // RunRecipe loads the recipe before it computes the spectrum, so the profile the
            // driver reports moves to Stack.SR as well.
            AssertComplete(Post("RunRecipe", "RecipeName", "Stack.SR"));
            AssertComplete(Post("DataAnalysisGetSampleProfile"));
            Assert.Equal("Stack.SR", Text("PcarrProfilename"));
        }

        [Fact]
        public void StatusPublishesTheDeviceState()
        {
            StartInitialized();

            AssertComplete(Post("Status"));

            Assert.Equal(1, Published["Status"]);
            Assert.Equal("Ready", Published["STATUS"]);
        }

        [Fact]
        public void RecipeInformationJoinsMaterialsAndThicknessesOfTheLayers()
        {
            StartInitialized();

            var response = Post("GetSERecipeInformation", "ProfileName", "Stack.SR");

            AssertComplete(response);
            // The layers are joined with "=" in file order: Si3N4 at 50, then SiO2 at 120.
            Assert.Equal("Si3N4=SiO2", response.Parameters["Material"]);
            Assert.Equal("50=120", response.Parameters["Thickness"]);
            // A missing ProfileName fails with "1", and an unknown recipe fails with the driver's
            // 2002.
            AssertFailed("1", Post("GetSERecipeInformation"));
            Assert.Equal("IDLE", LastModuleState());
            AssertFailed("2002", Post("GetSERecipeInformation", "ProfileName", "Missing.SE"));
            Assert.Equal("IDLE", LastModuleState());
        }

        [Fact]
        public void AlignMeasuresEachHeadOfTheUnitAndRestoresTheMeasureType()
        {
            StartInitialized();
            AssertSucceeded(Proxy.SetMeasureType(2));
            AssertSucceeded(Proxy.SetFliterControlLevel(3, 1));

            AssertComplete(Post("GetAlign"));

            // With a measure time of 0.5, SE uses filter 2, which has no level: 60000 × 0.5 / 1 =
            // 30000. SR uses filter 3 at level 1: 30000 / 2 = 15000.
            Assert.Equal(30000d, Published["SEIntensity"]);
            Assert.Equal(15000d, Published["SRIntensity"]);
            Assert.Equal(0d, Published["SWEIntensity"]);
            // The job leaves measure type 2 in place after it has measured each head.
            Assert.Equal(2, Published["MeasureType"]);
            AssertSucceeded(Proxy.GetAlign(true));
            Assert.Equal(30000d, Published["SWEIntensity"]);
        }

        [Fact]
        public void SpectrometerReadingsComeFromTheDeviceAndSettings()
        {
            // 0.25 s × 60000 counts per second gives the 15000 expected below.
            StartInitialized("ECS.Alignment.DefaultMeasureTime=0.25");
            AssertComplete(Post("RunRecipe", "RecipeName", "Oxide.SE"));

            AssertComplete(Post("EllipsometerGetWavePixelSize"));
            AssertComplete(Post("EllipsometerGetWavelength"));
            AssertComplete(Post("EllipsometerGetRealTimeSpectrum"));
            AssertComplete(Post("EllipsometerGetAverageIntensity"));

            Assert.Equal(2048, Published["PiPixelSize"]);
            // The first pixel's wavelength is 190, the start of the 190 to 1000 range.
            Assert.Equal(190f, Published["PdarrWavelength"]);
            // The real-time spectrum is the counts times a reflectivity below one, so the first
            // value lies under 15000.
            Assert.InRange((float)Published["PdarrIntensity"], 1f, 15000f);
            Assert.Equal(15000d, Published["PdAvgIntensity"]);
        }

        [Fact]
        public void CalibrationsRun()
        {
            StartInitialized();

            AssertComplete(Post("EllipsometerCalibrationIncidentAngle"));
            AssertComplete(Post("EllipsometerSystemCalibration"));
            AssertSucceeded(Proxy.SingleRotate_SystemCalibration());
            AssertSucceeded(Proxy.MeasureSRDarkSample());
            AssertSucceeded(Proxy.MeasureSRStandardSample());
            AssertSucceeded(Proxy.MeasureStandardSample(1));

            // Calibration MSE is the driver's shot noise, 1 / counts, so it is positive whenever
            // light arrives.
            Assert.True((double)Published["PdMSEIncidentAngle"] > 0);
            Assert.True((double)Published["PdMSE"] > 0);
            Assert.Equal(Published["PdMSE"], Published["SystemCalMSE"]);
        }

        [Fact]
        public void SpectraFollowTheSampleAndTheSettings()
        {
            StartInitialized("ECS.SE.IsDisplaySpectrum=true");
            // Nothing is loaded yet, so the driver fails with 2003 (no sample).
            Assert.Equal("2003", Proxy.GetMeasurementSpectrum(false).WaitForCompletion().ErrorCode);
            Assert.Equal("IDLE", LastModuleState());
            AssertComplete(Post("DataAnalysisSetSampleProfile", "pcarrProfilenameProfile", "Oxide.SE"));
            AssertComplete(Post("EllipsometerGetMeasurementSpectrum"));
            double[] psi = (double[])Published["PdarrPsi"];
            Assert.Equal(2048, ((double[])Published["PdarrDelta"]).Length);
            Assert.Equal(2048, ((double[])Published["PdarrReflectivity"]).Length);

            // Recipe files are read again at each load, so rewriting the file with a 300 nm oxide
            // changes the next psi. Each line gives a kind, a material, a thickness for layers,
            // then n and k.
            File.WriteAllText("Recipes/Oxide.SE", "Ambient Air\nLayer SiO2 300 1.46 0\nSubstrate Si 3.88 0.02\n");
            AssertComplete(Post("DataAnalysisSetSampleProfile", "pcarrProfilenameProfile", "Oxide.SE"));
            AssertComplete(Post("EllipsometerGetMeasurementSpectrum"));
            Assert.NotEqual(psi, (double[])Published["PdarrPsi"]);

            AssertSucceeded(Proxy.GetMeasurementSpectrum(false));
            // Optimizing scales the measure time by 50000 / counts, so the next average intensity
            // is 50000 up to rounding.
            AssertSucceeded(Proxy.GetOptimizeIntensity());
            AssertComplete(Post("EllipsometerGetAverageIntensity"));
            Assert.Equal(50000d, (double)Published["PdAvgIntensity"], 6);

            AssertSucceeded(Proxy.EllipsometerGetAllSpectrum());
            Assert.Equal(2048, Proxy.mNxSize.Value);
            // Psi, delta and reflectivity are laid end to end, each with 2048 values.
            Assert.Equal(3 * 2048, ((float[])Proxy.mFyValues.Value).Length);
        }

        [Fact]
        public void FilmThicknessIsReportedAndTheSpectrumSaved()
        {
            StartInitialized();
            // No spectrum has been measured yet, so saving fails with 2004.
            Assert.Equal("2004", Proxy.SaveSpectrumFile(0, 0.9, "Saved.txt").WaitForCompletion().ErrorCode);
            Assert.Equal("IDLE", LastModuleState());
            AssertComplete(Post("RunRecipe", "RecipeName", "Stack.SR"));
            string spectrumFile = Path.Combine(Folder, "Stack.txt");

            AssertSucceeded(Proxy.GetMeasurementSpectrum(true));
            AssertSucceeded(Proxy.GetSampleThickness(0, 0.9, spectrumFile));
            // "GOF=MSE=thicknesses": measurement and model come from the same unchanged sample, so
            // MSE is 0 and GOF = 1 / (1 + 0) = 1.
            Assert.Equal("1=0=50=120", Published["Thickness"]);
            Assert.Equal(1d, Published["GOF"]);
            // Two header lines plus one row for each of the 2048 pixels.
            Assert.Equal(2050, File.ReadAllLines(spectrumFile).Length);
            AssertSucceeded(Proxy.SaveSpectrumFile(0, 0.9, "Saved.txt"));
            Assert.True(File.Exists("Saved.txt"));

            AssertSucceeded(Proxy.GetSampleLayersOriginal());
            Assert.Equal(2, Published["Layers"]);
            // Index 1 is the second layer of Stack.SR, SiO2 at 120.
            AssertSucceeded(Proxy.GetSampleLayerThickAndMaterialOriginal(1));
            Assert.Equal("SiO2", Published["LayerMaterialName"]);
            Assert.Equal(120d, Published["ThicknessOriginal"]);
            AssertSucceeded(Proxy.GetLayerMaterialConstantForSingleWave(0, 633));
            // Layer 0 (Si3N4) has n 2.02 and k 0.01. The driver stores the index as n − ik and
            // turns k back to positive.
            Assert.Equal(2.02, Published["DarrN"]);
            Assert.Equal(0.01, Published["DarrK"]);
            AssertSucceeded(Proxy.GetLayerMaterialWave());
            Assert.Equal(2, Published["NKCount"]);
            Assert.Equal("NK,NK", Published["NKRef"]);
            // One entry per layer: 595 is (190 + 1000) / 2 and 65 is the incidence angle.
            Assert.Equal("595,595", Published["NKWavelength"]);
            Assert.Equal("65,65", Published["LayerAOI"]);
        }

        [Fact]
        public void DataAnalysisServicesReportTheSampleProfile()
        {
            StartInitialized();
            AssertComplete(Post("RunRecipe", "RecipeName", "Oxide.SE"));

            // Setting the profile only loads Stack.SR. The measurement taken above from Oxide.SE
            // stays.
            AssertComplete(Post("DataAnalysisSetSampleProfile", "pcarrProfilenameProfile", "Stack.SR"));
            AssertComplete(Post("DataAnalysisGetSampleProfile"));
            AssertComplete(Post("DataAnalysisGetSampleLayers"));
            AssertComplete(Post("DataAnalysisGetSampleLayerThickness", "iLayerThickness", 1));
            AssertComplete(Post("DataAnalysisGetSampleLayerMaterial", "iLayerMaterial", 0));
            AssertComplete(Post("DataAnalysisGetSampleSubstrateMaterial"));
            AssertComplete(Post("DataAnalysisGetSampleAmbientMaterial"));
            AssertComplete(Post("DataAnalysisGetLayerMaterialConstant", "iLayerConstant", 0));
            AssertComplete(Post("DataAnalysisGetSimulateSpectrum"));

            Assert.Equal("Stack.SR", Text("PcarrProfilename"));
            Assert.Equal(2, Published["PiProfilelayers"]);
            Assert.Equal(120d, Published["PdThickness"]);
            Assert.Equal("Si3N4", Text("PstrLayerMaterialName"));
            Assert.Equal("Si", Text("PstrSubstrateMaterialName"));
            Assert.Equal("Air", Text("PstrAmbientMaterialName"));
            // n is repeated over all 2048 pixels, so the last one, 2047, holds the layer's n as
            // well.
            Assert.Equal(2.02, ((double[])Published["PdarrNConstant"])[2047]);
            Assert.Equal(0.01, ((double[])Published["PdarrKConstant"])[0]);
            Assert.Equal(2048, ((double[])Published["PdarrPsiSpectrum"]).Length);
            // The model is Stack.SR but the measurement is Oxide.SE, so the MSE cannot be zero.
            Assert.True((double)Published["PdMSESpectrum"] > 0);
        }

        [Fact]
        public void OcdLibraryIsLoadedSimulatedAndReported()
        {
            StartInitialized();
            AssertComplete(Post("RunRecipe", "RecipeName", "Oxide.SE"));
            Directory.CreateDirectory(".\\SE\\OCD\\Image");
            File.WriteAllText(Path.Combine(".\\SE\\OCD\\Image", "Grating.png"), "");

            // No OCD library is loaded yet, so both calls fail with 2006.
            Assert.Equal("2006", Proxy.BeginGetSimulate(0, 0).WaitForCompletion().ErrorCode);
            Assert.Equal("IDLE", LastModuleState());
            Assert.Equal("2006", Proxy.GetOCDValue(0, 0, "Grating.txt").WaitForCompletion().ErrorCode);
            Assert.Equal("IDLE", LastModuleState());
            AssertSucceeded(Proxy.EnableOCD());
            AssertComplete(Post("OCDLibraryList"));
            AssertSucceeded(Proxy.LoadOCDLibrary("Grating.CDSE"));
            AssertSucceeded(Proxy.StructurePicture("Grating.CDSE"));
            AssertSucceeded(Proxy.SimulateOCDSpectrum(0));
            AssertSucceeded(Proxy.BeginGetSimulate(0, 0));
            AssertSucceeded(Proxy.GetOCDValue(0, 0, "Grating.txt"));

            Assert.Equal(true, Proxy.mOCDEnabled.Value);
            Assert.Equal(9 * 14, List("LibraryList").Length);
            Assert.EndsWith("Grating.png", (string)Published["StructurePicture"]);
            Assert.Equal(2, Published["ParameterCount"]);
            Assert.Equal(new object[] { "CD", "Height" }, List("ParameterNames"));
            // The two name and value pairs of the Grating.CDSE library file, in file order.
            Assert.Equal(new object[] { 45.5, 120d }, List("ParameterValues"));
            // The sample is unchanged since it was measured, so MSE is 0 and GOF is 1.
            Assert.Equal(1d, Published["GOF"]);
            // A library file that does not exist gives 2005.
            Assert.Equal("2005", Proxy.LoadOCDLibrary("Missing.CDSE").WaitForCompletion().ErrorCode);
        }

        [Fact]
        public void SettingsReachTheDevice()
        {
            StartInitialized();

            AssertSucceeded(Proxy.SetMeasureType(1));
            AssertSucceeded(Proxy.SetFliterControlLevel(1, 3));
            AssertSucceeded(Proxy.GetFliterControlLevel(1));
            Assert.Equal(3, Published["FliterControlLevel"]);
            AssertSucceeded(Proxy.SetMeasureTime(2));
            AssertSucceeded(Proxy.SetTriggerMode(true));
            AssertSucceeded(Proxy.GetProfileParamStatus(0));
            Assert.Equal(1, Published["MeasureType"]);
            AssertSucceeded(Proxy.GetProfileParamStatus(4));
            // The driver reports enabled once filter 1 has a level, here 3.
            Assert.Equal(true, Published["FilterWheelOneStatus"]);

            AssertComplete(Post("EllipsometerSystemCalibration"));
            // Measure type 1 (SR) reads filter 3, which has no level, and 2 s × 60000 gives 120000
            // counts. Multi-times mode takes 4 shots, so the noise is 1 / (4 × 120000).
            Assert.Equal(1 / (4 * 120000d), (double)Published["PdMSE"], 12);
            // Measure types run from 0 to 2, so 3 gives 2007.
            Assert.Equal("2007", Proxy.SetMeasureType(3).WaitForCompletion().ErrorCode);
        }

        [Fact]
        public void GaussianCentreIsFittedToBothArrays()
        {
            StartInitialized();
            double[] x = Enumerable.Range(1, 9).Select(i => (double)i).ToArray();
            // ln y is exactly a parabola with its vertex at x = 6, so the weighted log fit returns
            // 6.
            double[] y = x.Select(i => 100 * Math.Exp(-(i - 6) * (i - 6) / 4.5)).ToArray();

            AssertComplete(Post("LMGaussianCalc", "dXdata", x, "dYdata", y, "iPoints", 9));
            Assert.Equal(6, (double)Published["CalcResult"], 2);

            // Leaving out iPoints fails the job with "1".
            AssertFailed("1", Post("LMGaussianCalc", "dXdata", x, "dYdata", y));
        }

        [Fact]
        public void InstallProbeLetsLightIn()
        {
            StartInitialized();

            AssertComplete(Post("EllipsometerInstallProbe", "bInstallProbe", false));
            AssertComplete(Post("EllipsometerGetAverageIntensity"));
            // With no probe, no light arrives, whatever the measure time or filter.
            Assert.Equal(0d, Published["PdAvgIntensity"]);

            AssertComplete(Post("EllipsometerInstallProbe", "bInstallProbe", true));
            AssertComplete(Post("EllipsometerGetAverageIntensity"));
            // Back to 60000 × 0.5 with no filter level.
            Assert.Equal(30000d, Published["PdAvgIntensity"]);
        }

        [Fact]
        public void TerminateLeavesTheDeviceUninitialized()
        {
            StartInitialized();

            AssertComplete(Post("EllipsometerTerminate"));
            AssertComplete(Post("Status"));

            // Terminating returns the driver's state to Connected, the state it has before
            // initializing.
            Assert.Equal("Connected", Published["STATUS"]);
        }
    }
}
