/*
 * Checks the SE proxy's rules against the simulated driver, each test starting from the ProxyHost
 * defaults and overriding parameters through Start or StartInitialized. The tests cover refusal
 * before initialize and after a failed device call, driver choice by sim mode, band-pass filter
 * levels per head, align intensities for the metro unit in use, and outputs when a measurement or
 * layers are missing. Results are checked through response codes, the values the proxy publishes
 * and the module state it logs.
 */
using System.IO;
using TALTALOR.Common.Base;
using Xunit;

namespace TALTALOR.PeripheralProxy.Tests
{
    /// <summary>
    /// The rules, branches and error paths the jobs rest on.
    /// </summary>
    public class RuleTests : ProxyHost
    {
        /// <summary>
        /// Error code returned while the module refuses commands.
        /// </summary>
        private const string NotReady = "13001";

        [Fact]
        public void ModuleRefusesCommandsBeforeInitializeAndAfterADeviceError()
        {
            Start(DeviceClassName, DeviceClassName);
            AssertFailed(NotReady, Post("RunRecipe", "RecipeName", "Oxide.SE"));
            AssertComplete(Post("EllipsometerInitialize"));

            // A failed device call leaves the module refusing commands that would otherwise
            // complete, such as ListRecipes.
            AssertFailed("2002", Post("LoadRecipe", "RecipeName", "Missing.SE"));
            AssertFailed(NotReady, Post("ListRecipes"));
            // Calling SetRetryParameter on the proxy lets ListRecipes complete again; after the
            // next failure, re-initializing has the same effect.
            Assert.True(Proxy.SetRetryParameter().WaitForCompletion().Succeeded);
            AssertComplete(Post("ListRecipes"));

            AssertFailed("2002", Post("RunRecipe", "RecipeName", "Missing.SE"));
            AssertComplete(Post("EllipsometerInitialize"));
            AssertComplete(Post("ListRecipes"));
        }

        [Fact]
        public void DeviceRefusesCallsWhileDisconnected()
        {
            StartInitialized();
            AssertComplete(Post("DisconnectServer"));

            // After DisconnectServer the request fails with 2001 rather than NotReady.
            AssertFailed("2001", Post("EllipsometerGetWavePixelSize"));
        }

        [Fact]
        public void DriverIsCreatedFromTheClassNameOfTheSimMode()
        {
            // With SimMode REAL the valid real class name is used, so the unloadable sim class
            // name never matters; with SIM that name is used, and initialize fails with 1.
            Start(DeviceClassName, "No.Such.Driver, Nowhere", "ECS.SE.SimMode=REAL");
            AssertComplete(Post("EllipsometerInitialize"));

            Start(DeviceClassName, "No.Such.Driver, Nowhere", "ECS.SE.SimMode=SIM");
            AssertFailed("1", Post("EllipsometerInitialize"));
        }

        [Fact]
        public void BandPassFilterIsSetAtInitializeUnlessOff()
        {
            // The SE level of 4 is read back from head 2, while head 3, whose SR level stays at
            // the default 9, answers -1 and the module still returns to IDLE.
            StartInitialized("ECS.SE.SEPostProcessBandPassFilterNum=4");
            Assert.True(Proxy.GetFliterControlLevel(2).WaitForCompletion().Succeeded);
            Assert.Equal(4, Published["FliterControlLevel"]);
            Assert.Equal("-1", Proxy.GetFliterControlLevel(3).WaitForCompletion().ErrorCode);
            Assert.Equal("IDLE", LastModuleState());

            // The second StartInitialized replaces the proxy; now SR is 5 and SE is back at 9, so
            // the two heads swap results.
            StartInitialized("ECS.SE.SRPostProcessBandPassFilterNum=5");
            Assert.Equal("-1", Proxy.GetFliterControlLevel(2).WaitForCompletion().ErrorCode);
            Assert.True(Proxy.GetFliterControlLevel(3).WaitForCompletion().Succeeded);
            Assert.Equal(5, Published["FliterControlLevel"]);
        }

        [Fact]
        public void AlignFollowsTheHeadsOfTheUnitInUse()
        {
            // Unit B has an SE head of model SWE and no SR head; with unit B in use, only
            // SWEIntensity is nonzero and MeasureType is 0.
            Global.ComponentsConfig = new ComponentsConfig
            {
                MetroUnitA = new MetroUnitConfig { HaveSE = true, HaveSR = true, SE = new SEConfig { Model = "SE" } },
                MetroUnitB = new MetroUnitConfig { HaveSE = true, HaveSR = false, SE = new SEConfig { Model = "SWE" } }
            };
            Global.MetroUnitUseNow = MetroUnitType.MetroUnitB;
            StartInitialized();

            AssertComplete(Post("GetAlign"));

            Assert.Equal(30000d, Published["SWEIntensity"]);
            Assert.Equal(0d, Published["SEIntensity"]);
            Assert.Equal(0d, Published["SRIntensity"]);
            Assert.Equal(0, Published["MeasureType"]);
        }

        [Fact]
        public void SampleThicknessFailsWithoutAMeasurement()
        {
            StartInitialized();
            AssertComplete(Post("LoadRecipe", "RecipeName", "Oxide.SE"));

            // Loading a recipe without running it leaves no measurement, so GetSampleThickness
            // fails with 13015 and the module stays IDLE.
            Assert.Equal("13015", Proxy.GetSampleThickness(0, 0, "Oxide.txt").WaitForCompletion().ErrorCode);
            Assert.Equal("IDLE", LastModuleState());
        }

        [Fact]
        public void LayerMaterialWaveOfASampleWithoutLayersIsEmpty()
        {
            StartInitialized();
            AssertComplete(Post("LoadRecipe", "RecipeName", "Bare.SE"));

            Assert.True(Proxy.GetLayerMaterialWave().WaitForCompletion().Succeeded);

            // Bare.SE has only an ambient and a substrate, so the count is zero and every string
            // output is empty.
            Assert.Equal(0, Published["NKCount"]);
            Assert.Equal("", Published["NKRef"]);
            Assert.Equal("", Published["NKWavelength"]);
            Assert.Equal("", Published["LayerAOI"]);
        }

        [Fact]
        public void LibraryListInProcessModeListsTheOcdFiles()
        {
            // In PROCESS mode initialize fails, yet OCDLibraryList still completes; it reads the
            // relative SE\Rcp folder under the test folder and lists only the .CDSE file, not
            // Film.SE.
            Start(DeviceClassName, DeviceClassName, "ECS.SE.SimMode=PROCESS");
            AssertFailed("1", Post("EllipsometerInitialize"));
            Directory.CreateDirectory(".\\SE\\Rcp");
            File.WriteAllText(Path.Combine(".\\SE\\Rcp", "Line.CDSE"), "");
            File.WriteAllText(Path.Combine(".\\SE\\Rcp", "Film.SE"), "");

            AssertComplete(Post("OCDLibraryList"));

            Assert.Equal(new object[] { "Line.CDSE" }, List("LibraryList"));
        }

        [Fact]
        public void AllSpectrumPublishesNothingUnlessDisplayed()
        {
            StartInitialized();
            AssertComplete(Post("RunRecipe", "RecipeName", "Oxide.SE"));

            // With IsDisplaySpectrum left false by the defaults, the call succeeds but mNxSize
            // stays 0.
            Assert.True(Proxy.EllipsometerGetAllSpectrum().WaitForCompletion().Succeeded);

            Assert.Equal(0, Proxy.mNxSize.Value);
        }
    }
}
