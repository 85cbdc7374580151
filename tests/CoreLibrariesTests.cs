/*
 * Tests Zalvavio's core libraries: the file Log with its levels, filter and size-based rotation,
 * MultiValueDictionary's counts, Util2D's polygon areas and the RenderDocAPI wrapper. Each
 * LogTests instance makes its own temporary folder in its constructor. xUnit calls Dispose after
 * each test, which deletes the folder with every log and copy in it. Log files are read with
 * shared access because the log may still hold them open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using Xunit;
using Zalvavio.Collections;
using Zalvavio.Core;
using Zalvavio.Core.Diagnostics;
using Zalvavio.GraphicsCore;
using Zalvavio.RenderDoc;

namespace Zalvavio.Tests
{
    public class LogTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "zlog-" + Guid.NewGuid().ToString("N"));

        public LogTests() { Directory.CreateDirectory(_folder); }
        public void Dispose() { Directory.Delete(_folder, true); }

        /// <summary>
        /// Only the file name, the rotation size and the minimum level change between tests; the
        /// other arguments stay fixed.
        /// </summary>
        private Log NewLog(string name, int rotateMb, LogLevel level) =>
            new Log(Path.Combine(_folder, name), false, "Vendor", "App", "1.0", "Test", rotateMb, level);

        private static string ReadShared(string path)
        {
            using (var s = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var r = new StreamReader(s)) return r.ReadToEnd();
        }

        [Fact]
        public void WritesEntriesAtOrAboveItsLevelAndRefusesASecondIntialize()
        {
            var log = NewLog("a.log", 0, LogLevel.Info);
            Assert.True(log.Intialize(true).Success);
            // A second Intialize on the same log fails with InvalidArgument instead of reopening
            // the file.
            Assert.Equal(ErrorCode.InvalidArgument, log.Intialize(true).Error.Code);

            // Add reports whether the entry was written. Warning passes the Info minimum, Debug
            // falls below it, and an empty message is refused at any level.
            Assert.True(log.Add(LogLevel.Warning, "kept {0}", 1));
            Assert.False(log.Add(LogLevel.Debug, "dropped {0}", 2));
            Assert.False(log.Add(LogLevel.Error, ""));
            // A failed result is written at this level and carries its error code, here
            // InvalidResult.
            Assert.True(log.AddResult("caller", new Result(ErrorCode.InvalidResult)));
            log.AddError(new Exception("chave {x}"));
            // Only the first Unitialize succeeds; the second finds the log already closed.
            Assert.True(log.Unitialize());
            Assert.False(log.Unitialize());

            var text = ReadShared(log.FileFullPath);
            Assert.Contains("[STARTED]", text);
            Assert.Contains("kept 1", text);
            Assert.DoesNotContain("dropped", text);
            Assert.Contains("[RESULT] caller - ", text);
            Assert.Contains("InvalidResult", text);
            Assert.Contains("System.Exception: chave {x}", text);
        }

        [Fact]
        public void ErrorLevelSkipsSuccessfulResultsAndFilterRewritesEntries()
        {
            var log = NewLog("b.log", 0, LogLevel.Error);
            // The filter receives the format string and its arguments by reference and replaces
            // both, so the entry written is "filtered x".
            LogFilterArgs filter = (ref string data, ref object[] args) => { data = "filtered {0}"; args = new object[] { "x" }; };
            log.Intialize(true, null, filter);
            // At Error level a successful result is skipped, and AddResult returns false.
            Assert.False(log.AddResult("ok", new Result().SetSuccess(1)));
            Assert.True(log.Add(LogLevel.Error, "original"));
            log.Dispose();
            var text = ReadShared(log.FileFullPath);
            Assert.Contains("filtered x", text);
            Assert.DoesNotContain("original", text);
        }

        [Fact]
        public void RotatesIntoADatedCopyOncePastTheSizeLimit()
        {
            // A rotation limit of 1 at Debug level, so every entry is kept until the file passes
            // the size limit.
            var log = NewLog("c.log", 1, LogLevel.Debug);
            log.Intialize(false);
            // The first entry alone is 1,048,576 characters, which takes the file past the limit.
            Assert.True(log.Add(LogLevel.Info, new string('x', 1024 * 1024)));
            Assert.True(log.Add(LogLevel.Info, "after rotation"));
            log.Dispose();

            // After the second entry, exactly one copy named "c - …" holds the large entry. The
            // new c.log holds under 1024 characters, so it starts over with only the later entry.
            var copies = Directory.GetFiles(_folder, "c - *.log");
            Assert.Single(copies);
            Assert.True(new FileInfo(copies[0]).Length >= 1024 * 1024);
            var text = ReadShared(log.FileFullPath);
            Assert.Contains("after rotation", text);
            Assert.True(text.Length < 1024);
        }
    }

    public class MultiValueDictionaryTests
    {
        [Fact]
        public void AddAndRemoveKeepTheCountAndDropEmptyKeys()
        {
            var d = new MultiValueDictionary<string, int>();
            d.Add("a", 1);
            // Values may repeat under one key: "a" holds 1 twice, and all values count 3.
            d.Add("a", 1);
            d.Add("b", 2);
            Assert.Equal(3, d.CountAllValues);
            Assert.Equal(2, d["a"].Count);

            // Removing a value the key does not hold returns false. Removing the key's last value
            // also removes the key. Removing from a key that does not exist throws.
            Assert.False(d.Remove("b", 9));
            Assert.True(d.Remove("b", 2));
            Assert.False(d.ContainsKey("b"));
            Assert.Equal(2, d.CountAllValues);
            Assert.Throws<KeyNotFoundException>(() => d.Remove("missing", 1));
        }

        [Fact]
        public void FromEnumerableCountsEveryValueAndRejectsDuplicateKeys()
        {
            var source = new[]
            {
                new KeyValuePair<string, ICollection<int>>("a", new List<int> { 1, 2 }),
                new KeyValuePair<string, ICollection<int>>("b", new List<int>()),
            };
            // The values are counted across keys, 2 + 0, and key "b" is kept although its
            // collection is empty.
            var d = MultiValueDictionary<string, int>.FromEnumerable(source);
            Assert.Equal(2, d.CountAllValues);
            Assert.Equal(2, d.Count);
            // Repeating a key throws instead of merging the two collections.
            Assert.Throws<ArgumentException>(() => MultiValueDictionary<string, int>.FromEnumerable(new[] { source[0], source[0] }));
        }
    }

    public class Util2DTests
    {
        [Fact]
        public void AreasFollowVertexOrder()
        {
            // A 2×2 square listed counter-clockwise in y-up axes gives +4, and the same points
            // reversed give -4. ComputePolygonArea returns the magnitude, and null gives 0.
            var ccw = new[] { new Point(0, 0), new Point(2, 0), new Point(2, 2), new Point(0, 2) };
            var cw = new[] { ccw[3], ccw[2], ccw[1], ccw[0] };
            Assert.Equal(4, ccw.ComputePolygonSignedArea());
            Assert.Equal(-4, cw.ComputePolygonSignedArea());
            Assert.Equal(4, Util2D.ComputePolygonArea(cw));
            Assert.Equal(0, Util2D.ComputePolygonSignedArea(null));
            // Half of base 4 times height 3 gives 6.
            Assert.Equal(6, Util2D.ComputeTriangleArea(new Point(0, 0), new Point(4, 0), new Point(0, 3)));
        }
    }

    public class RenderDocAPITests
    {
        [Fact]
        public void DrivesTheCaptureApiOfItsHost()
        {
            var api = RenderDocAPI.Instance;
            api.GetAPIVersion(out int major, out int minor, out int patch);
            // The version is packed as major·10000 + minor·100 + patch, so 1.1.2 gives 10102, the
            // form RenderDoc's version enum uses.
            Assert.True(major * 10000 + minor * 100 + patch >= (int)RENDERDOC_Version.eRENDERDOC_API_Version_1_1_2);

            api.SetCaptureOptionU32(RENDERDOC_CaptureOption.eRENDERDOC_Option_APIValidation, 1);
            // In RenderDoc's API, DebugDeviceMode is an older name for the APIValidation option,
            // so reading it back gives the 1 just set.
            Assert.Equal(1u, api.GetCaptureOptionU32(RENDERDOC_CaptureOption.eRENDERDOC_Option_DebugDeviceMode));

            var name = new StringBuilder(512);
            // An index past the number of captures is expected to return 0 instead of filling the
            // name buffer.
            Assert.Equal(0u, api.GetCapture(api.GetNumCaptures() + 5, name, out _, out _));
        }
    }
}
