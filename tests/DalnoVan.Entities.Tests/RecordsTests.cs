/*
 * Checks how VssNameCorrector maps path drives, how skip records read, how progress texts compare,
 * and which web-service language a language code selects. VssNameCorrector keeps its mapping in
 * static state, so each test clears it when done.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using DalnoVan.Common.Entities.Impl;
using DalnoVan.Entities.Logging;
using DalnoVan.Entities.Logging.Groups;
using DalnoVan.Entities.Progress;
using DalnoVan.Resources.Constants.Language;
using DalnoVan.WebService.BAService;
using Xunit;

namespace DalnoVan.Entities.Tests
{
    public class RecordsTests
    {
        [Fact]
        public void VssNamesAreMappedWhateverTheDriveCase()
        {
            VssNameCorrector.SetVssMapping(new Hashtable { { @"C:\", @"D:\" } });
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                Assert.Equal(@"D:\data", VssNameCorrector.CorrectName(@"C:\data"));
                // A lower-case drive still maps, so the lookup ignores case.
                Assert.Equal(@"D:\data", VssNameCorrector.CorrectName(@"c:\data"));
                // An unmapped drive comes back unchanged, and its root is written to Trace, where
                // the listener captures it.
                Assert.Equal(@"E:\x", VssNameCorrector.CorrectName(@"E:\x"));
                listener.Flush();
                Assert.Contains(@"E:\", trace.ToString());
                Assert.Equal("x", VssNameCorrector.CorrectName("x"));
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                VssNameCorrector.Clear();
            }
            // After Clear, no mapping applies and names pass through.
            Assert.Equal(@"C:\data", VssNameCorrector.CorrectName(@"C:\data"));
        }

        [Fact]
        public void SkipRecordsTranslateTheirReasonAndCorrectTheirName()
        {
            ResourceStrings.Language = "EN";
            Assert.Equal("The file could not be read or written", SkipGroup.IoException.TranslatedReason);
            Assert.Equal("Currently backup of junctions is turned off!", SkipGroup.Junctions.TranslatedReason);
            Assert.True(SkipGroup.Junctions.Equals(new SkipGroup(SkipGroup.Junctions.ReasonStr)));

            VssNameCorrector.SetVssMapping(new Hashtable { { @"C:\", @"D:\" } });
            var skip = new SkipInfo(@"c:\data\file.txt", typeof(FileInfo), "locked", SkipGroup.IoException);
            // The mapping is cleared before ToString, yet the D:\ name stays, so SkipInfo corrects
            // the name when it is built. The text is the name, a dash and the reason.
            VssNameCorrector.Clear();
            Assert.Equal(@"D:\data\file.txt - locked", skip.ToString());
        }

        [Fact]
        public void ProgressTextsCompareByActionOrText()
        {
            FileProgressText file = "reading";
            Assert.True(file.Equals(new FileProgressText("reading")));
            // A FileProgressText does not equal a plain ProgressText with the same text, so
            // equality also needs the same type.
            Assert.False(file.Equals((object)new ProgressText("reading")));

            // Setting an action clears State and makes the text equal to one converted from that
            // action.
            file.Action = SharedAction.ShadowCopy;
            Assert.Equal(string.Empty, file.State);
            Assert.True(file.Equals((FileProgressText)SharedAction.ShadowCopy));

            var data = new ProgressData { Folder = "folder", File = file, Progress = new ProcessedSizeProgressData() };
            var copy = new ProgressData(data);
            Assert.True(copy.Folder == new ProgressText("folder"));
            // The copy constructor shares the File object, while Folder compares by its text.
            Assert.Same(data.File, copy.File);
        }

        [Fact]
        public void WebServiceLanguageFollowsTheLanguageCode()
        {
            Assert.Equal(ClientLanguageType.Dutch, new BACultureImpl("NL").Language);
            Assert.Equal(ClientLanguageType.English, new BACultureImpl("EN").Language);
            // An unknown code falls back to English.
            Assert.Equal(ClientLanguageType.English, new BACultureImpl("XX").Language);
        }
    }
}
