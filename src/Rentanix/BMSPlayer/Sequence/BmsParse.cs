/*
 * Defines packed integer event codes plus the per-event and per-chart data types of the chart
 * parser. Bits 16 to 23 of a code give its category, bits 8 to 15 its kind, and the low byte a
 * lane or sub-code. BmsEvent splits a stored code back apart with masks. OpEvent and
 * EventAttribute are aliases onto BmsEventCode. BmsInfo holds chart header values with defaults;
 * Form1 displays its ToString and sorts by its playlevel.
 */
namespace Rentanix.BMSPlayer.Sequence
{
    public class BmsEventCode
	{
	        // シーケンス制御系イベント(0x01) (max. 256種類)
	        public const int TypeSeqCtrl		= 0x01 << 16; // event mask

	        /// <summary>
	        /// Sequence-control codes put a kind number in the low byte rather than a lane. For
	        /// example, ChangeBPM is 0x010003, so its EventLane reads 3.
	        /// </summary>
	        public const int PlayBackChorus		= TypeSeqCtrl | 1;
	        public const int _ChangeBarLength	= TypeSeqCtrl | 2;
	        public const int ChangeBPM		= TypeSeqCtrl | 3;
	        public const int ChangeBMP		= TypeSeqCtrl | 4;
	        public const int _ExtChr		= TypeSeqCtrl | 5;
	        public const int ChangeBMPPoor		= TypeSeqCtrl | 6;
	        public const int ChangeBMPLayer		= TypeSeqCtrl | 7;

	        public const int ChangeBPMFromList	= TypeSeqCtrl | 8;
	        public const int StopSequenceFromList	= TypeSeqCtrl | 9;

	        public const int ChangeTextFromList	= TypeSeqCtrl | 0x99;

	        /// <summary>
	        /// BarLine's low byte 0xf1 is reused as EventAttribute.MEASURE.
	        /// </summary>
	        public const int StopSequence		= TypeSeqCtrl | 0xf0;
	        public const int BarLine		= TypeSeqCtrl | 0xf1;

	        // ノート系イベント (0x02)
	        public const int TypeNote		= 0x02 << 16;	// event mask
	        
	        /// <summary>
	        /// Note kinds sit in bits 8 to 15, which leaves the low byte free for a lane: NoteOn on
	        /// lane 5 is 0x020200 | 5 = 0x020205.
	        /// </summary>
	        public const int NoteObj		= TypeNote | 0x100;
	        public const int NoteOn			= TypeNote | 0x200;
	        public const int NoteOff		= TypeNote | 0x300;
	        public const int NoteHid		= TypeNote | 0x400;

	        // 判定系イベント (0x03)
	        public const int TypeJudge		= 0x03 << 16;	// event mask

	        /// <summary>
	        /// Judge codes use the same layout as the note codes, under category 0x03.
	        /// </summary>
	        public const int JudgeWaveAssign	= TypeJudge | 0x100;
	        public const int JudgePoorNote		= TypeJudge | 0x200;
	        public const int JudgePoorNoteOn	= TypeJudge | 0x300;
	        public const int JudgePoorNoteOff	= TypeJudge | 0x400;
	        public const int JudgeStartNote		= TypeJudge | 0x500;
	        public const int JudgeStartNoteOn	= TypeJudge | 0x600;
	        public const int JudgeStartNoteOff	= TypeJudge | 0x700;

	        // リプレイ制御系イベント (0x04)
	        public const int TypeRecord		= 0x04 << 16; // event mask
	}

	/// <summary>
	/// The codes that Bms adds to its event list, in BmsEventCode's packing. A lane is added to
	/// the note and judge codes, so their low byte is zero.
	/// </summary>
	public class OpEvent
	{
		/// <summary>
		/// TIMER and NEWBAR share the value 0x010000, so the two cannot be told apart by Event
		/// alone.
		/// </summary>
		public const int TIMER		= BmsEventCode.TypeSeqCtrl;
		public const int NEWBAR		= BmsEventCode.TypeSeqCtrl;	// + EventAttribute.MEASURE
		public const int BGA		= BmsEventCode.PlayBackChorus;	// ch 01
		public const int CHBPM		= BmsEventCode.ChangeBPM;	// ch 03
		public const int BGA_MISS	= BmsEventCode.ChangeBMP;	// ch 04
		public const int BGAPOOR		= BmsEventCode.ChangeBMPPoor;	// ch 06
		public const int BGALAYER	= BmsEventCode.ChangeBMPLayer;	// ch 07
		public const int EXBPM		= BmsEventCode.ChangeBPMFromList;	// ch 08
		public const int STOP		= BmsEventCode.StopSequenceFromList;	// ch 09
		public const int DAMAGE		= BmsEventCode.ChangeTextFromList;	// ch 99

		/// <summary>
		/// PLAY is the bare note category 0x020000, which is also what EventType returns for every
		/// note code.
		/// </summary>
		public const int PLAY		= BmsEventCode.TypeNote;
		public const int PLAY1P		= BmsEventCode.NoteObj;
		public const int PLAY1P_LN	= BmsEventCode.NoteOn;
		public const int PLAY1P_LN_END	= BmsEventCode.NoteOff;
		public const int PLAY2P		= BmsEventCode.NoteHid;

		public const int EXIT_REAL	= BmsEventCode.JudgeWaveAssign;
		public const int MISS		= BmsEventCode.JudgePoorNote;
		public const int LN_MISS		= BmsEventCode.JudgePoorNoteOn;
		public const int LN_END_MISS	= BmsEventCode.JudgePoorNoteOff;
		public const int ENTRY_REAL	= BmsEventCode.JudgeStartNote;
		public const int ENTRY_LN	= BmsEventCode.JudgeStartNoteOn;
		public const int ENTRY_LN_END	= BmsEventCode.JudgeStartNoteOff;
	}

	/// <summary>
	/// Values of BmsEvent.EventAttr for the notes; MEASURE is the low byte of the bar line.
	/// </summary>
	public class EventAttribute
	{
		public const int MEASURE		= BmsEventCode.BarLine & 0xff;
		/// <summary>
		/// These values carry the category bits too, so they compare against EventAttr, which keeps
		/// bits 8 to 23, not against the low byte alone.
		/// </summary>
		public const int REAL		= OpEvent.PLAY1P;
		public const int LN_START	= OpEvent.PLAY1P_LN;
		public const int LN_END_JUDGE	= OpEvent.PLAY1P_LN_END;
	}

	//---------------------------------------------------------------------------
	// BmsEvent
	//   BMSイベントデータ
	
	public struct BmsEvent
	{
		public int TickCount;
		public int Event;
		/// <summary>
		/// The meaning of Data and Data2 depends on the event code; Data2 stays zero unless the
		/// four-argument Set supplies it.
		/// </summary>
		public int Data;
		public int Data2;
	
		/// <summary>
		/// Clears Data2, so reusing an event value leaves no stale second operand. Because this is
		/// a struct, calling Set on a copy taken from a collection changes only that copy.
		/// </summary>
		public void Set(int Tick, int Event, int Data)
			{
				this.TickCount = Tick;
				this.Event = Event;
				this.Data = Data;
				this.Data2 = 0;
			}
		
		public void Set(int Tick, int Event, int Data, int Data2)
			{
				this.TickCount = Tick;
				this.Event = Event;
				this.Data = Data;
				this.Data2 = Data2;
			}

	    public int EventType {
		get {
		    // Returns the category only; for 0x020205 this is 0x020000.
		    return Event & 0xff0000;
		}
	    }

	    public int EventAttr {
		get {
		    // Returns category and kind together, masking off the lane byte: 0x020200 for
		    // 0x020205.
		    return Event & 0xffff00;
		}
	    }

	    public int EventLane {
		get {
		    // Returns the lane or sub-code, 5 for 0x020205.
		    return Event & 0xff;
		}
	    }

	    public override string ToString() {
		// Data2 is not included.
		return "t" + TickCount + ":e" + Event + ":d" + Data;
	    }
	}

	//---------------------------------------------------------------------------
	// BmsInfo
	//   BMSデータ情報格納

	public class BmsInfo {

	    public string title, artist, genre, stagefile;

	    public int player, rank, playlevel, volwav, total;
	    public double bpm;

	    public string url, mail;

	    public bool useLongNote;
	    public bool is7Key;
	    public bool hasBga;

	    public int totalnotes, playtime;
		
	    /// <summary>
	    /// These defaults apply to any header a chart leaves unset. hasBga is not assigned and
	    /// stays false.
	    /// </summary>
	    public BmsInfo() {
		title = "";
		artist = "";
		genre = "";
		stagefile = "";
		    
		player = 1;
		rank = 3;
		playlevel = 2;
		volwav = 100;
		total = 1000;
		bpm = 130.0;
		    
		url = "";
		mail = "";
		    
		useLongNote = false;
		is7Key = false;
		totalnotes = 0;
		playtime = 0;
	    }

	    public override string ToString() {
		// Example: level 7, genre Techno, title A and artist B give (♪x7) [Techno] A - B, the line
		// Form1 lists for each chart.
		return "(\u266ax" + this.playlevel + ") [" + this.genre + "] " + this.title + " - " + this.artist;
	    }
	}
}
