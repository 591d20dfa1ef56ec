/*
 * Loads a BMS chart's text and turns it into a list of events ordered by tick, covering bars,
 * tempo, BGA, notes, long notes and judgement windows. The constructor only buffers the raw lines
 * in bmsText. ParseInfo reads header fields and #WAV names from those lines. Parse makes two
 * passes: the first handles headers, definition tables and #RANDOM/#IF choices and finds bar
 * lengths, and the second replays the same random choices and emits events. Parse and
 * AddJudgeEvent both end by sorting the events and running prePlay, and AddJudgeEvent walks the
 * list in stored order, so it needs Parse to have run first.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;


namespace Rentanix.BMSPlayer.Sequence {
	/// <summary>
	/// Per-bar timing filled by Parse: LengthRate comes from channel 02 (0 becomes 1), then
	/// StartTick is the running sum of earlier bar lengths.
	/// </summary>
	public struct BmsBarInfo {
		public int StartTick;//小節の開始tick値
		public int LengthTick;//小節の長さ
		public double LengthRate;//拍子情報
	}

	/// <summary>
	/// Holds one chart: the raw lines, the header info, the id-indexed definition tables and a
	/// fixed-capacity event array that stays sorted after Parse.
	/// </summary>
	public class Bms {
		/// <summary>
		/// 36 * 36 = 1296, the number of two-character base-36 ids from 00 to ZZ, so every id
		/// ParseInt36 reads from a pair fits the tables below.
		/// </summary>
		private const int ValueOfZZ = 36 * 36;

		
		/// <summary>
		/// Filled by ParseInfo or Parse; prePlay writes playtime and totalnotes into it.
		/// </summary>
		public BmsInfo infoData = new BmsInfo();

		/// <summary>
		/// Count of used slots in eventData; AddEvent writes at this index and then increments it.
		/// </summary>
		public int events;
		/// <summary>
		/// Capacity is fixed; AddEvent drops events past MaxEvents.
		/// </summary>
		public BmsEvent[] eventData = new BmsEvent[MaxEvents];
		/// <summary>
		/// Bar numbers are three decimal digits (000–999), so 1000 entries cover them.
		/// </summary>
		public BmsBarInfo[] barInfo = new BmsBarInfo[1000];

		//譜面データをテキスト格納（スタックを吐いていく）
		public List<string> bmsText = new List<string>();

		//BMSの解像度
		public int resolution = 4 * 48;

		/// <summary>
		/// Base-36 id whose note closes the previous note in the same lane as a long note; while it
		/// is 0 it never matches, because values of 0 are skipped before the check.
		/// </summary>
		public int LNOBJ;
		/// <summary>
		/// Chosen once at construction, so every Parse call on this instance picks the same #RANDOM
		/// branches.
		/// </summary>
		public int rndSeed;

		//定義用VAR
		public string[] wavlist = new string[ValueOfZZ];
		/// <summary>
		/// Tables indexed by base-36 id; bpmlist is read by prePlay for EXBPM events.
		/// </summary>
		public string[] bmplist = new string[ValueOfZZ];
		public string[] textlist = new string[ValueOfZZ];
		public double[] bpmlist = new double[ValueOfZZ];
		public int[] stoplist = new int[ValueOfZZ];

		/// <summary>
		/// Tempo state that ChangeBpm updates while prePlay walks the events.
		/// </summary>
		double CurrentBPM;
		double CurrentMSPT;
		double CurrentTPMS;

		public Bms(Stream source) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}

			// Closing the StreamReader also closes the caller's stream.
			using (StreamReader sr = new StreamReader(source, Encoding.Default)) {
				string line;
				while ((line = sr.ReadLine()) != null) {
					bmsText.Add(line);
				}
				sr.Close();
			}
			// Parse reseeds its Random with this value rather than using this generator.
			rndSeed = (new Random()).Next();
		}

		public string GetStageFileName() {
			string str;
			// Matching uses an upper-cased copy but returns text from the original line, so the
			// file name keeps its case; the first match wins, and "" means none was found.
			foreach (string bmsLine in bmsText) {
				str = bmsLine.ToUpper();
				if (str.IndexOf("#STAGEFILE ") == 0) {
					return bmsLine.Substring("#STAGEFILE ".Length);
				}
			}
			return "";
		}

		/// <summary>
		/// Last occurrence wins, and #RANDOM/#IF is not applied here, so headers from every branch
		/// are read.
		/// </summary>
		public void ParseInfo() {
			string str;
			foreach (string bmsLine in bmsText) {
				str = bmsLine.ToUpper();
				if (str.IndexOf("#TITLE ") == 0) {
					infoData.title = bmsLine.Substring("#TITLE ".Length);
				} else if (str.IndexOf("#ARTIST ") == 0) {
					infoData.artist = bmsLine.Substring("#ARTIST ".Length);
				} else if (str.IndexOf("#GENRE ") == 0) {
					infoData.genre = bmsLine.Substring("#GENRE ".Length);
				} else if (str.IndexOf("#STAGEFILE ") == 0) {
					infoData.stagefile = bmsLine.Substring("#STAGEFILE ".Length);
				} else if (str.IndexOf("#PLAYER ") == 0) {
					infoData.player = ParseInt(bmsLine.Substring("#PLAYER ".Length));
				} else if (str.IndexOf("#RANK ") == 0) {
					infoData.rank = ParseInt(bmsLine.Substring("#RANK ".Length));
				} else if (str.IndexOf("#PLAYLEVEL ") == 0) {
					infoData.playlevel = ParseInt(bmsLine.Substring("#PLAYLEVEL ".Length));
				} else if (str.IndexOf("#VOLWAV ") == 0) {
					infoData.volwav = ParseInt(bmsLine.Substring("#VOLWAV ".Length));
				} else if (str.IndexOf("#TOTAL ") == 0) {
					infoData.total = ParseInt(bmsLine.Substring("#TOTAL ".Length));
				} else if (str.IndexOf("#BPM ") == 0) {
					infoData.bpm = ParseDouble(bmsLine.Substring("#BPM ".Length));
				} else if (str.IndexOf("%URL ") == 0) {
					infoData.url = bmsLine.Substring("%URL ".Length);
				} else if (str.IndexOf("%MAIL ") == 0) {
					infoData.mail = bmsLine.Substring("%MAIL ".Length);
				} else if (str.IndexOf("#LNOBJ ") == 0) {
					LNOBJ = ParseInt36(bmsLine.Substring("#LNOBJ ".Length));
				} else if (str.IndexOf("#WAV") == 0) {
					int channel = ParseInt36(bmsLine.Substring("#WAV".Length, 2));
					if (channel >= 0 && channel < ValueOfZZ) {
						// The name starts after "#WAVxx " (index 7).
						wavlist[channel] = bmsLine.Substring("#WAV__ ".Length);
					}
				}
			}
		}

		/// <summary>
		/// Runs both passes over bmsText, then sorts and times the events; calling it again appends
		/// to the existing events.
		/// </summary>
		public void Parse() {
			eventData.Initialize();

			//二回目は必要情報と、小節、チャンネルデータを解析します。」
			//小節の数をあらかじめカウントするのに必要
			int MaxBars = 0;

			//#IFを扱うための処理用の変数
			int rndIndex = -1;
			// Random values drawn in the first pass, stored in order so the second pass can reuse
			// them.
			var rndarr = new List<int>();
			Random r = new Random(rndSeed);
			int rndCount = 0;
			//#IF文無視用のフラグ
			bool ignore = false;
			

			string str;
			
			foreach (string bmsLine in bmsText) {
				str = bmsLine.ToUpper();
				// Checked before the ignore flag, so an #ENDIF always ends skipping; a single flag
				// means skipping lasts until the next #ENDIF, whatever the nesting.
				if (str.IndexOf("#ENDIF") == 0) {
					ignore = false;
				} else if (!ignore) {
					if (str.IndexOf("#RANDOM ") == 0) {
						int rndc = ParseInt(bmsLine.Substring("#RANDOM ".Length));
						if (rndc > 0) {
							// Gives 1..rndc; for example, #RANDOM 3 picks 1, 2 or 3 to compare
							// with later #IF lines.
							rndIndex = r.Next(rndc) + 1;
							rndarr.Add(rndIndex);
							rndCount++;
						}
					} else if (str.IndexOf("#IF ") == 0) {
						if (rndIndex != ParseInt(bmsLine.Substring("#IF ".Length))) {
							//#IF文が #ENDIF文まで無視するフラグを立てる
							ignore = true;
						}
					} else if (str.IndexOf("#TITLE ") == 0) {
						infoData.title = bmsLine.Substring("#TITLE ".Length);
					} else if (str.IndexOf("#ARTIST ") == 0) {
						infoData.artist = bmsLine.Substring("#ARTIST ".Length);
					} else if (str.IndexOf("#GENRE ") == 0) {
						infoData.genre = bmsLine.Substring("#GENRE ".Length);
					} else if (str.IndexOf("#STAGEFILE ") == 0) {
						infoData.stagefile = bmsLine.Substring("#STAGEFILE ".Length);
					} else if (str.IndexOf("#PLAYER ") == 0) {
						infoData.player = ParseInt(bmsLine.Substring("#PLAYER ".Length));
					} else if (str.IndexOf("#RANK ") == 0) {
						infoData.rank = ParseInt(bmsLine.Substring("#RANK ".Length));
					} else if (str.IndexOf("#PLAYLEVEL ") == 0) {
						infoData.playlevel = ParseInt(bmsLine.Substring("#PLAYLEVEL ".Length));
					} else if (str.IndexOf("#VOLWAV ") == 0) {
						infoData.volwav = ParseInt(bmsLine.Substring("#VOLWAV ".Length));
					} else if (str.IndexOf("#TOTAL ") == 0) {
						infoData.total = ParseInt(bmsLine.Substring("#TOTAL ".Length));
					} else if (str.IndexOf("#BPM ") == 0) {
						infoData.bpm = ParseDouble(bmsLine.Substring("#BPM ".Length));
					} else if (str.IndexOf("%URL ") == 0) {
						infoData.url = bmsLine.Substring("%URL ".Length);
					} else if (str.IndexOf("%MAIL ") == 0) {
						infoData.mail = bmsLine.Substring("%MAIL ".Length);
					} else if (str.IndexOf("#LNOBJ ") == 0) {
						LNOBJ = ParseInt36(bmsLine.Substring("#LNOBJ ".Length));
					} else {
						if (str.IndexOf("#WAV") == 0) {
							int channel = ParseInt36(bmsLine.Substring("#WAV".Length, 2));
							if (channel < 0 || channel >= ValueOfZZ) {
								// Skips to the next line, so the remaining checks for this line
								// are not made.
								continue;
							}
							wavlist[channel] = bmsLine.Substring("#WAV__ ".Length);
						}

						if (str.IndexOf("#BMP") == 0) {
							int channel = ParseInt36(bmsLine.Substring("#BMP".Length, 2));
							if (channel < 0 || channel >= ValueOfZZ) {
								continue;
							}
							bmplist[channel] = bmsLine.Substring("#BMP__ ".Length);
						}

						if (str.IndexOf("#TEXT") == 0) {
							int channel = ParseInt36(bmsLine.Substring("#TEXT".Length, 2));
							if (channel < 0 || channel >= ValueOfZZ) {
								continue;
							}
							textlist[channel] = bmsLine.Substring("#TEXT__ ".Length);
						}

						// "#BPM " lines were taken by the header branch above, so this only sees
						// indexed "#BPMxx value" lines.
						if (str.IndexOf("#BPM") == 0) {
							int channel = ParseInt36(bmsLine.Substring("#BPM".Length, 2));
							if (channel < 0 || channel >= ValueOfZZ) {
								continue;
							}
							bpmlist[channel] = ParseDouble(bmsLine.Substring("#BPM__ ".Length));
						}

						if (str.IndexOf("#STOP") == 0) {
							int channel = ParseInt36(bmsLine.Substring("#STOP".Length, 2));
							if (channel < 0 || channel >= ValueOfZZ) {
								continue;
							}
							stoplist[channel] = ParseInt(bmsLine.Substring("#STOP__ ".Length));
						}

						// A '#' followed by three characters in the 0x30–0x3F range marks a
						// "#BBBCC:data" line, where BBB is a decimal bar number and CC is a hex
						// channel.
						if (str.Length > 7 && str[0] == '#' && (str[1] & 0xF0) == 0x30 && (str[2] & 0xF0) == 0x30 && (str[3] & 0xF0) == 0x30) {
							int bar = ParseInt(bmsLine.Substring(1, 3));
							int channel = ParseInt16(bmsLine.Substring(4, 2));
							if (channel != -1) {
								// Data starts at index 7, after the separator at index 6.
								string data = bmsLine.Substring("#XXXYY ".Length);

								if (MaxBars <= bar) {
									MaxBars = bar + 1;
								}

								// Channel 02 holds the bar length as a fraction of a 4/4 bar; it
								// is only read in this pass.
								if (channel == 2) {
									barInfo[bar].LengthRate = ParseDouble(data);
								}
							}
						}
					}
				}
			}
			//小節の長さを検出
			
			{
				//開始位置のインデックスを取得
				int TickCount = 0;
				for (int i = 0; i < MaxBars; i++) {
					if (barInfo[i].LengthRate == 0) {
						barInfo[i].LengthRate = 1;
					}
					barInfo[i].StartTick = TickCount;
					// Every bar up to the highest one seen gets a NEWBAR event, even when the bar
					// has no data lines.
					AddEvent(TickCount, OpEvent.NEWBAR + EventAttribute.MEASURE, i);
					// resolution is 192 ticks per 4/4 bar, so a bar of 0.75 adds 144 ticks.
					TickCount += (int)(barInfo[i].LengthRate * resolution);
				}

				//二回目読み込み
				rndCount = 0;
				ignore = false;

				//二回目は必要情報と、小節、チャンネルデータを解析します。」
				//イベントの開始時刻を格納
				int[] longNoteStart = new int[32];
				// Event index of the open long-note start for channels 0x50–0x6F, with 0 meaning
				// none open.
				var tmpLN = new int[32];
				
				foreach (string bmsLine in bmsText) {
					str = bmsLine.ToUpper();
					if (str.IndexOf("#ENDIF") == 0) {
						ignore = false;
					} else if (!ignore) {
						//#RANDOM文で、取ったランダム値を設定
						if (str.IndexOf("#RANDOM ") == 0) {
							// Reuses the value drawn for the same #RANDOM line in the first pass,
							// so both passes keep and skip the same lines.
							rndIndex = rndCount < rndarr.Count ? rndarr[rndCount] : 0;
							rndCount++;
						} else if (str.IndexOf("#IF ") == 0) {
							if (rndIndex != ParseInt(bmsLine.Substring("#IF ".Length))) {
								//#IF文が #ENDIF文まで無視するフラグを立てる
								ignore = true;
							}
						} else if (str.Length > 7 && str[0] == '#' && (str[1] & 0xF0) == 0x30 && (str[2] & 0xF0) == 0x30 && (str[3] & 0xF0) == 0x30) {
							int bar = ParseInt(bmsLine.Substring(1, 3));
							int channel = ParseInt16(bmsLine.Substring(4, 2));
							// Channel 02 was handled in the first pass, and -1 means the channel
							// was not valid hex.
							if (channel == -1 || channel == 2) {
								continue;
							}

							string data = bmsLine.Substring("#XXXYY ".Length);
							int Count = 0;
							// Counts the two-character pairs; for valid data such as "00010000"
							// this gives 4, and an odd trailing character is ignored.
							while (Count < (data.Length >> 1)) {
								if (ParseInt36(data.Substring(Count++ * 2, 2)) == -1) {
									break;
								}
							}
							for (int i = 0; i < Count; i++) {
								int value = ParseInt36(data.Substring(i * 2, 2));
								if (value == -1) {
									break;
								}
								if (value != 0) {
									// Spreads the pairs evenly across the bar; in that example the
									// 01 at pair 1 of a 192-tick bar lands at StartTick + 192*1/4
									// = StartTick + 48.
									int tick = (int)(barInfo[bar].StartTick + (barInfo[bar].LengthRate * resolution * i) / Count);
									

									if (channel < 16) {
										switch (channel) {
											case 1:
												AddEvent(tick, OpEvent.BGA, value);
												break;
											case 3:
												// Channel 03 is hex, but value was read as base 36,
												// so this converts it back: "7F" reads as 7*36+15 =
												// 267, then 267/36*16 + 267%36 = 127 = 0x7F.
												AddEvent(tick, OpEvent.CHBPM, (value / 36 * 16) + (value % 36));
												break;
											case 4:
												AddEvent(tick, OpEvent.BGA_MISS, value);
												infoData.hasBga = true;
												break;
											case 6:
												AddEvent(tick, OpEvent.BGAPOOR, value);
												infoData.hasBga = true;
												break;
											case 7:
												//Layer BGA
												AddEvent(tick, OpEvent.BGALAYER, value);
												infoData.hasBga = true;
												break;
											case 8:
												//Extended BPM Set
												AddEvent(tick, OpEvent.EXBPM, value);
												break;
											case 9:
												//Halt
												AddEvent(tick, OpEvent.STOP, value);
												break;
											default:
												break;
										}
									} else if (channel < 48) {
										// Channels 0x10–0x2F map to lanes 0–31; a note in lane 8,
										// 9, 24 or 25 (0x18, 0x19, 0x28, 0x29) marks the chart as
										// 7-key.
										int lane = channel - 16;
										if (lane == 8 || lane == 9 || lane == 24 || lane == 25) {
											infoData.is7Key = true;
										}
										// An LNOBJ note turns the pending note into a long-note
										// start whose Data2 is the end tick, and the end event
										// carries the start's data.
										if (value == LNOBJ && longNoteStart[lane] != 0) {
											eventData[longNoteStart[lane]].Event = OpEvent.PLAY1P_LN + lane;
											eventData[longNoteStart[lane]].Data2 = tick;
											AddEvent(tick, OpEvent.PLAY1P_LN_END + lane, eventData[longNoteStart[lane]].Data);
											longNoteStart[lane] = 0;
										} else {
											longNoteStart[lane] = AddEvent(tick, OpEvent.PLAY1P + lane, value);
										}
									} else if (channel < 80) {
										int lane = channel - 48;
										if (lane == 8 || lane == 9 || lane == 24 || lane == 25) {
											infoData.is7Key = true;
										}
										AddEvent(tick, OpEvent.PLAY2P + lane, value);
									} else if (channel < 112) {
										// Long-note channels pair up by order: the first note in a
										// channel opens the long note and the next one closes it.
										if (tmpLN[channel - 80] == 0) {
											tmpLN[channel - 80] = AddEvent(tick, OpEvent.PLAY1P_LN + (channel - 80), value);
										} else {
											eventData[tmpLN[channel - 80]].Data2 = tick;
											AddEvent(tick, OpEvent.PLAY1P_LN_END + (channel - 80), value);
											tmpLN[channel - 80] = 0;
										}
									} else {
										switch (channel) {
											case 153:
												AddEvent(tick, OpEvent.DAMAGE, value);
												break;
										}
									}
								}
							}
						}
					}
				}

				// Sorting must come before prePlay, which sums time between consecutive events.
				SortEventList();
				prePlay();
			}
			
		}

		//判定データ追加
		public void AddJudgeEvent(int PoorTick) {
			// Works only on the events that existed on entry. For each lane's PLAY note it places
			// a window start halfway to the previous note, capped at PoorTick before it, and a
			// MISS for the previous note. For example, with notes at 100 and 130 and PoorTick 40,
			// the window starts at 115, and the earlier note's MISS goes at min(115, 140) = 115.
			int eventCount = events;
			var lastNote = new BmsEvent[32];


			for (int i = 0; i < eventCount; i++) {
				BmsEvent e = eventData[i];
				if (e.EventType == OpEvent.PLAY) {
					int pChannel = e.EventLane;
					int poorTickAbove;
					if (lastNote[pChannel].EventType == OpEvent.PLAY) {
						int poorTick = Math.Min((e.TickCount - lastNote[pChannel].TickCount) / 2, PoorTick);
						poorTickAbove = e.TickCount - poorTick;
						if (lastNote[pChannel].EventAttr == EventAttribute.REAL) {
							AddEvent(Math.Min(poorTickAbove, lastNote[pChannel].TickCount + PoorTick), OpEvent.MISS + pChannel, 0);
						} else if (lastNote[pChannel].EventAttr == EventAttribute.LN_START) {
							AddEvent(Math.Min(poorTickAbove, lastNote[pChannel].TickCount + PoorTick), OpEvent.LN_MISS + pChannel, 0);
						} else if (lastNote[pChannel].EventAttr == EventAttribute.LN_END_JUDGE) {
							AddEvent(Math.Min(poorTickAbove, lastNote[pChannel].TickCount + PoorTick), OpEvent.LN_END_MISS + pChannel, 0);
						}
					} else {
						// For a lane with no earlier PLAY note, the window opens PoorTick before
						// the note, clamped at tick 0.
						poorTickAbove = Math.Max(e.TickCount - PoorTick, 0);
					}
					if (e.EventAttr == EventAttribute.REAL) {
						AddEvent(poorTickAbove, OpEvent.EXIT_REAL + pChannel, e.Data);
						AddEvent(poorTickAbove, OpEvent.ENTRY_REAL + pChannel, e.TickCount);
					} else if (e.EventAttr == EventAttribute.LN_START) {
						AddEvent(poorTickAbove, OpEvent.EXIT_REAL + pChannel, e.Data);
						AddEvent(poorTickAbove, OpEvent.ENTRY_LN + pChannel, e.TickCount);
					} else if (e.EventAttr == EventAttribute.LN_END_JUDGE) {
						AddEvent(poorTickAbove, OpEvent.ENTRY_LN_END + pChannel, e.TickCount);
					}
					lastNote[pChannel] = e;
				}
			}
			// Lanes whose last note is a REAL or LN_END_JUDGE note get a closing MISS PoorTick
			// after that note.
			for (int i = 0; i < 32; i++) {
				if (lastNote[i].EventAttr == EventAttribute.REAL) {
					AddEvent(lastNote[i].TickCount + PoorTick, OpEvent.MISS + i, 0);
				} else if (lastNote[i].EventAttr == EventAttribute.LN_END_JUDGE) {
					AddEvent(lastNote[i].TickCount + PoorTick, OpEvent.LN_END_MISS + i, 0);
				}
			}
			SortEventList();
			prePlay();
		}

		void ChangeBpm(double newBpm) {
			CurrentBPM = newBpm;
			// resolution/4 = 48 ticks per beat; at 120 BPM this gives 60000/5760 ≈ 10.42 ms per
			// tick, so a 192-tick bar lasts 2000 ms.
			CurrentMSPT = 60000.0 / (CurrentBPM * (resolution / 4));//ミリ秒
			CurrentTPMS = 1 / CurrentMSPT;
		}

		/// <summary>
		/// Expects events sorted by tick; only REAL and LN_START notes are counted, so a long note
		/// counts once.
		/// </summary>
		void prePlay() {
			ChangeBpm(infoData.bpm);
			double totalSec = 0;
			int oldTick = 0;
			int noteCount = 0;
			for (int i = 0; i < events; i++) {
				BmsEvent e = eventData[i];
				// The time since the previous event uses the tempo in force before this event's
				// BPM change; the sum is in milliseconds.
				totalSec += (e.TickCount - oldTick) * CurrentMSPT;
				oldTick = e.TickCount;
				switch (e.EventType) {
					case OpEvent.TIMER:
						switch (e.Event) {
							case OpEvent.CHBPM:
								ChangeBpm(e.Data);
								break;
							case OpEvent.EXBPM:
								ChangeBpm(bpmlist[e.Data]);
								break;
						}
						break;
					case OpEvent.PLAY:
						switch (e.EventAttr) {
							case EventAttribute.REAL:
							case EventAttribute.LN_START:
								noteCount++;
								break;
						}
						break;
				}
			}
			infoData.playtime = (int)totalSec;
			infoData.totalnotes = noteCount;
		}

		const int MaxEvents = 65536;
		public int AddEvent(int Tick, int Event, int Data) {
			return AddEvent(Tick, Event, Data, 0);
		}

		public int AddEvent(int Tick, int Event, int Data, int Data2) {
			// When the array is full the event is dropped and 0 is returned.
			if (events >= MaxEvents) {
				return 0;
			}
			eventData[events].Set(Tick, Event, Data, Data2);
			return events++;
		}

		/// <summary>
		/// Runs a bottom-up merge sort twice: first by Event in descending order, then by tick with
		/// a stable merge, so ties in tick stay in descending Event order.
		/// </summary>
		public void SortEventList() {
			//マージソート
			//まずイベント番号でソートしてから、時刻でソート
			BmsEvent[] temp = new BmsEvent[events];
			int Turn;
			// Each pass merges neighbouring runs of width 1, 2, 4 and so on until one run covers
			// all events.
			for (Turn = 0; (1 << Turn) < events; Turn++) {
				int Size1 = (1 << (Turn + 1));
				int Size2 = (1 << Turn);
				int Index = 0;

				while (true) {
					int StartIndex = Size1 * Index;
					int ptr1 = StartIndex;
					int MidIndex = ptr1 + Size2;
					int ptr2 = MidIndex;
					int EndIndex = (ptr2 + Size2 <= events) ? ptr2 + Size2 : events;
					int p;

					int pa = EndIndex - ptr1;
					// A block with no right half is already sorted, which ends this width.
					if (pa <= Size2)
						break;

					for (p = 0; p < pa; p++) {
						if (ptr2 >= EndIndex) {
							temp[p] = eventData[ptr1];
							ptr1++;
						} else if (ptr1 >= MidIndex) {
							temp[p] = eventData[ptr2];
							ptr2++;
						} else if (eventData[ptr1].Event > eventData[ptr2].Event) {
							temp[p] = eventData[ptr1];
							ptr1++;
						} else {
							temp[p] = eventData[ptr2];
							ptr2++;
						}
					}
					for (int i = 0; i < pa; i++) {
						eventData[i + StartIndex] = temp[i];
					}

					Index++;
				}
				if (Size1 >= events) { break; }
			}

			for (Turn = 0; (1 << Turn) < events; Turn++) {
				int Size1 = (1 << (Turn + 1));
				int Size2 = (1 << Turn);
				int Index = 0;

				while (true) {
					int StartIndex = Size1 * Index;
					int MidIndex = StartIndex + Size2;
					int EndIndex = (events < MidIndex + Size2) ? events : (MidIndex + Size2);
					int pa = EndIndex - StartIndex;
					if (pa <= Size2) { break; }
					int ptr1 = StartIndex;
					int ptr2 = MidIndex;
					for (int p = 0; p < pa; p++) {
						if (ptr2 >= EndIndex) {
							temp[p] = eventData[ptr1];
							ptr1++;
						} else if (ptr1 >= MidIndex) {
							temp[p] = eventData[ptr2];
							ptr2++;
						} else if (eventData[ptr1].TickCount <= eventData[ptr2].TickCount) {
							temp[p] = eventData[ptr1];
							ptr1++;
						} else {
							temp[p] = eventData[ptr2];
							ptr2++;
						}
					}
					for (int i = 0; i < pa; i++) {
						eventData[i + StartIndex] = temp[i];
					}
					Index++;
				}
				if (Size2 >= events) { break; }
			}
		}
		//数値変換関連のIntパース処理
		//変換失敗時は0、-1を返す
		public static int ParseInt(string str) {
			// Only FormatException maps to 0; the OverflowException that int.Parse throws for
			// out-of-range numbers is not caught.
			try {
				return int.Parse(str);
			} catch (FormatException) {
				return 0;
			}
		}
		public static double ParseDouble(string str) {
			try {
				return double.Parse(str);
			} catch (FormatException) {
				return 0;
			}
		}

		/// <summary>
		/// Reads a base-36 id without regard to case, for example "1Z" gives 1*36+35 = 71 and "ZZ"
		/// gives 1295. Any other visible character returns -1.
		/// </summary>
		public static int ParseInt36(string str) {
			int ret = 0;
			foreach (char achar in str) {
				
				// Spaces and control characters are skipped, so a blank or empty string gives 0.
				if (achar > ' ') {
					if ('0' <= achar && achar <= '9') {
						ret = ret * 36 + achar - '0';
					} else if ('A' <= achar && achar <= 'Z') {
						ret = ret * 36 + achar - 'A' + 10;
					} else if ('a' <= achar && achar <= 'z') {
						ret = ret * 36 + achar - 'a' + 10;
					} else {
						return -1;
					}
				}
			}
			return (ret);
		}

		/// <summary>
		/// Reads a hex channel, for example "1A" gives 26; bad input gives -1.
		/// </summary>
		public static int ParseInt16(string str) {
			try {
				return int.Parse(str, System.Globalization.NumberStyles.HexNumber);
			} catch (FormatException) {
				return -1;
			}
		}

	}
}
