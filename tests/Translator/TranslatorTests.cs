/*
 * Runs the translator end to end in a temporary folder created for each test. It converts a small
 * OBJ file with a material into four target formats and checks the JSON report, and it checks the
 * error key for a STEP source that cannot be read. It also stops a translation held waiting by the
 * cancellation-testing flag, once by CancelAll and once by timeout.
 */
using System.Diagnostics;
using Autodesk.DesignTranslator;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests;

public class TranslatorTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own folder, and Dispose deletes it recursively together with
    /// everything the translator wrote there.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory("translator").FullName;

    public void Dispose() => Directory.Delete(dir, true);

    /// <summary>
    /// Two objects; the first is red by its material.
    /// </summary>
    string TwoObjects()
    {
        // Material red has diffuse color 1 0 0 and dissolve 0.5, which the report gives as red
        // 255, green 0 and alpha 128.
        File.WriteAllText(Path.Combine(dir, "parts.mtl"), "newmtl red\nKd 1 0 0\nd 0.5\n");
        var obj = Path.Combine(dir, "parts.obj");
        // The four vertices are shared: square uses all four with material red, and triangle uses
        // the first three with a material name the library does not define.
        File.WriteAllText(obj, "mtllib parts.mtl\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\n"
            + "o square\nusemtl red\nf 1 2 3 4\no triangle\nusemtl none\nf 1 2 3\n");
        return obj;
    }

    [Theory]
    [InlineData(Options.FormatType.OBJ, ".obj", true)]
    [InlineData(Options.FormatType.TTMESH, ".ttmesh", false)]
    [InlineData(Options.FormatType.STEP, ".stp", true)]
    [InlineData(Options.FormatType.IFC, ".ifc", false)]
    public void RunConvertsAnObjFileAndReportsItsBodies(Options.FormatType target, string suffix, bool withPipe)
    {
        var source = TwoObjects();
        var output = Path.Combine(dir, "out");
        // Each target format needs its own consumer options type, and IFC takes the default arm.
        FileConsumerOptions consumer = target switch
        {
            Options.FormatType.OBJ => new OBJConsumerOptions(),
            Options.FormatType.TTMESH => new TTMESHConsumerOptions(),
            Options.FormatType.STEP => new STEPConsumerOptions(),
            _ => new IFCConsumerOptions(),
        };
        consumer.OutputFolder = output;
        var translator = new Translator
        {
            ProducerOptions = new OBJProducerOptions(new List<Source> { new Source { Name = source, Units = UnitType.MilliMeter } }),
            ConsumerOptions = consumer,
            FileInfoSetting = Translator.FileInfoSettingOption.Summary,
        };

        // withPipe varies across the cases, so both values of Run's argument are covered.
        var report = JObject.Parse(translator.Run(withPipe));

        // The report is keyed by file path. Element 0 holds file-level data such as the length
        // unit, and each later element describes one body.
        var sourceInfo = (JArray)report[source];
        Assert.Equal((int)UnitType.MilliMeter, (int)sourceInfo[0]["LENGTH_UNIT"]);
        Assert.Equal(new[] { "square", "triangle" }, sourceInfo.Skip(1).Select(b => (string)b["BODY_ID"]));
        // Only the square carries a color entry, and the triangle's undefined material leaves its
        // color array empty.
        var red = sourceInfo[1]["COLOR_ARRAY"].Single();
        Assert.Equal(("BODY_COLOR", "red", 255, 0, 128), ((string)red["type"], (string)red["styleId"], (int)red["red"], (int)red["green"], (int)red["alpha"]));
        Assert.Empty(sourceInfo[2]["COLOR_ARRAY"]);
        // The output keeps the source's base name, parts, with the target suffix, and the report
        // also lists bodies for that written file.
        var written = Path.Combine(output, "parts" + suffix);
        Assert.True(File.Exists(written));
        Assert.NotEmpty(((JArray)report[written]).Skip(1));
        Assert.NotNull(report["_TIMING_INFO"]["totalATFTime"]);
    }

    [Fact]
    public void RunAnswersATFErrorForASourceItCannotRead()
    {
        var source = Path.Combine(dir, "part.step");
        // This STEP file holds only the start and end markers. The failure comes back in the
        // report under the source path plus _ATFError, not as an exception.
        File.WriteAllText(source, "ISO-10303-21;\nEND-ISO-10303-21;\n");
        var translator = new Translator
        {
            ProducerOptions = new STEPProducerOptions(new List<Source> { new Source { Name = source } }),
            ConsumerOptions = new OBJConsumerOptions { OutputFolder = dir },
        };

        var report = JObject.Parse(translator.Run(true));

        Assert.True(report.ContainsKey(source + "_ATFError"));
    }

    /// <summary>
    /// The cancellation-testing flag keeps the run waiting instead of finishing, which gives the
    /// next two tests something to stop.
    /// </summary>
    Translator Waiting() => new Translator
    {
        ProducerOptions = new OBJProducerOptions(new List<Source> { new Source { Name = TwoObjects() } }),
        ConsumerOptions = new OBJConsumerOptions { OutputFolder = dir },
        TranslationCancellationTesting = true,
    };

    [Fact]
    public void CancelAllStopsAWaitingTranslation()
    {
        var run = Task.Run(() => Waiting().Run(true));
        // CancelAll is repeated every 200 ms for up to 150 rounds, about 30 s. A call that lands
        // before the translation is under way is followed by another.
        for (var i = 0; i < 150 && !run.IsCompleted; i++)
        {
            Thread.Sleep(200);
            ProcessManager.CancelAll();
        }
        // The cancellation surfaces as a TranslationException inside the task's
        // AggregateException. If the task never finished, Exception is null and the assert fails.
        Assert.IsType<TranslationException>(run.Exception?.InnerException);
    }

    [Fact]
    public void TimeoutStopsAWaitingTranslationAfterEachRetry()
    {
        var translator = Waiting();
        // With a 1 s timeout and one retry, the run waits through two attempts, which is why the
        // elapsed time must fall between 2 and 20 s.
        translator.TranslationTimeoutPeriod = 1;
        translator.TranslationRetryCount = 1;
        var clock = Stopwatch.StartNew();

        var e = Assert.Throws<TranslationException>(() => translator.Run(false));

        Assert.Contains("timed out", e.Message);
        Assert.InRange(clock.Elapsed.TotalSeconds, 2, 20);
    }
}
