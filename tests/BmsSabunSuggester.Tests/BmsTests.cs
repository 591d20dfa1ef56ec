/*
 * Checks Bms against small charts held in memory: Read wraps the text in a UTF-8 stream without
 * parsing it, and Parsed also calls Parse before returning. Each test then asserts on infoData,
 * the event list or wavlist. The header test calls ParseInfo alone.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Rentanix.BMSPlayer.Sequence;
using Xunit;

namespace BmsSabunSuggester.Tests
{
    public class BmsTests
    {
        static Bms Read(string text)
        {
            return new Bms(new MemoryStream(Encoding.UTF8.GetBytes(text)));
        }

        static Bms Parsed(string text)
        {
            Bms bms = Read(text);
            bms.Parse();
            return bms;
        }

        [Fact]
        public void ParseCountsNotesAndPlaytimeAndJudgeEventsAddNoNotes()
        {
            // Four notes, a long note counted once, a hidden note not counted, one note in bar 2.
            Bms bms = Parsed("#BPM 120\n#WAV01 a.wav\n#LNOBJ ZZ\n#00111:01010101\n#00112:01ZZ\n#00131:01\n#00211:01\n");
            // Four notes, plus one long note, plus one note in bar 2, make 6; the hidden note on
            // channel 31 adds nothing.
            Assert.Equal(6, bms.infoData.totalnotes);
            // At 120 BPM a four-beat bar lasts 2000 ms, so the two bars give 4000.
            Assert.Equal(4000, bms.infoData.playtime);

            int events = bms.events;
            bms.AddJudgeEvent(24);
            Assert.Equal(6, bms.infoData.totalnotes);
            // AddJudgeEvent appends events after the existing count, yet totalnotes stays at 6.
            Assert.True(bms.events > events);
            // The long note that ends lane 2 is missed once its end has passed.
            Assert.Contains(bms.eventData.Take(bms.events), e => e.Event == OpEvent.LN_END_MISS + 2);
            // By tick, and within a tick by event number, highest first.
            for (int i = 1; i < bms.events; i++)
            {
                BmsEvent a = bms.eventData[i - 1], b = bms.eventData[i];
                // The failure message names both neighbours, so a misordered pair can be seen
                // directly.
                Assert.True(a.TickCount < b.TickCount || a.TickCount == b.TickCount && a.Event >= b.Event, a + " before " + b);
            }
        }

        [Fact]
        public void BpmChangeTimesOnlyWhatFollowsIt()
        {
            Bms bms = Parsed("#BPM 120\n#WAV01 a.wav\n#00111:010001\n#00103:00F000\n");
            Assert.Equal(3000, bms.infoData.playtime);
        }

        [Fact]
        public void RandomPicksOneOfItsBranches()
        {
            HashSet<int> counts = new HashSet<int>();
            // With 100 parses, the chance that a random choice between two branches never picks
            // one of them is 2 to the power of -99.
            for (int i = 0; i < 100; i++)
                counts.Add(Parsed("#WAV01 a.wav\n#RANDOM 2\n#IF 1\n#00111:01\n#ENDIF\n#IF 2\n#00111:0101\n#ENDIF\n").infoData.totalnotes);
            Assert.Equal(new HashSet<int> { 1, 2 }, counts);
        }

        [Fact]
        public void ParseInfoReadsTheHeader()
        {
            Bms bms = Read("#TITLE Song\n#ARTIST Someone\n#GENRE Trance\n#PLAYLEVEL 7\n#BPM 150.5\n#STAGEFILE stage.png\n#WAV01 kick.wav\n#WAVZZ snare.wav\n");
            bms.ParseInfo();
            // The expected string has the form (♪x level) [genre] title - artist.
            Assert.Equal("(\u266ax7) [Trance] Song - Someone", bms.infoData.ToString());
            Assert.Equal(150.5, bms.infoData.bpm);
            Assert.Equal("kick.wav", bms.wavlist[1]);
            // ZZ read in base 36 is 35*36+35 = 1295, which is the last slot, 36*36-1.
            Assert.Equal("snare.wav", bms.wavlist[36 * 36 - 1]);
            Assert.Equal("stage.png", bms.GetStageFileName());
        }
    }
}
