/*
 * Decodes bytes with a given encoding and checks how the decoded text lines up with the raw
 * stream. It encodes the text back to bytes and diffs that against the stream. On each call,
 * BothCheck appends the call's stream bytes and re-encoded text bytes to two buffers. It then runs
 * SedAlgorithm over an edit graph of the two and keeps only the unmatched tail of each for the
 * next call. ExpandHeadTailDiff, with ExpandPrevSame and ExpandNextSame, first shifts common runs
 * between neighbouring diff entries. DerivativeInit clears the encoder state and both buffers.
 */
using System;
using System.Text;
using QuaveZa.Algorithm;
using QuaveZa.Collections;

namespace QuaveZa.Text.TextDecoders {
	/// <summary>
	/// 指定した符号化方式で文字列に戻すテキストを展開します。
	/// </summary>
	public class TextDecoder_Invert : TextDecoder {
		#region variable

		private Encoder encoder;
		private byte[] streamCopyBuf;
		private int streamCopyLen;
		private byte[] checkBuf;
		private int checkLen;
		private SedAlgorithm sedAlgorithm;

		#endregion

		#region function

		/// <summary>
		/// <see cref = "TextDecoder_Invert" /> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name = "encoding">値。</param>
		public TextDecoder_Invert(Encoding encoding) : base(encoding) {
			// Sized for the encoding of a full textBuf plus one character; BothCheck enlarges it
			// when carried bytes plus new text need more.
			checkBuf = new byte[encoding.GetMaxByteCount(textBuf.Length + 1)];
			sedAlgorithm = new SedAlgorithm();
		}

		/// <summary>
		/// <see cref = "DerivativeInit" /> メソッドをオーバーライドして、派生クラスを初期化します。
		/// </summary>
		protected override void DerivativeInit() {
			// A new encoder is taken so no partial state from an earlier run carries into this
			// one.
			encoder = encoding.GetEncoder();
			checkLen = 0;
			streamCopyBuf = new byte[0];
			streamCopyLen = 0;
		}

		/// <summary>
		/// <see cref = "BothCheck(byte[],int,int,char[],int,int,bool)" /> メソッドをオーバーライドして、ストリームとテキストの整合を確認します。
		/// </summary>
		/// <returns>処理した<paramref name="streamLength"/>の長さ。</returns>
		protected override int BothCheck(
			byte[] streamBuf,
			int streamOffset,
			int streamLength,
			char[] textBuf,
			int textOffset,
			int textLength,
			bool isFinish
		) {

			if (checkBuf.Length < checkLen + encoding.GetMaxByteCount(textLength + 1)) {
				byte[] oldCheckBuf = checkBuf;
				checkBuf = new byte[checkLen + encoding.GetMaxByteCount(textLength + 1)];
				Array.Copy(oldCheckBuf, checkBuf, checkLen);
			}
			// The encoder holds incomplete input between calls and flushes it only when isFinish
			// is true.
			checkLen += encoder.GetBytes(textBuf, textOffset, textLength, checkBuf, checkLen, isFinish);

			{
				byte[] buf = streamCopyBuf;
				if (streamCopyBuf.Length < streamCopyLen + streamLength) {
					streamCopyBuf = new byte[streamCopyLen + streamLength];
					if (buf != null) {
						Array.Copy(buf, streamCopyBuf, buf.Length);
					}
				}
				// New stream bytes go after the tail carried from the previous call.
				Array.Copy(streamBuf, streamOffset, streamCopyBuf, streamCopyLen, streamLength);
				streamCopyLen += streamLength;
			}

			int decodeLength = 0;
			// With either side empty no diff is run, and all bytes stay carried.
			if (streamCopyLen != 0 && checkLen != 0) {
				IEditGraph editGraph = EditGraphFactory.Create(
					ListAlgorithm.Subset<byte>(streamCopyBuf, 0, streamCopyLen),
					ListAlgorithm.Subset<byte>(checkBuf, 0, checkLen)
				);

				#region check

				SedResult[] result = sedAlgorithm.Run(editGraph);
				result = ExpandHeadTailDiff(result, editGraph);
				SedResult last = result[result.Length - 1];

				// The last entry's X and Y are the unmatched bytes at the end of each buffer; they
				// are moved to the front and carried to the next call.
				Array.Copy(checkBuf, checkLen - last.Y, checkBuf, 0, last.Y);
				Array.Copy(streamCopyBuf, streamCopyLen - last.X, streamCopyBuf, 0, last.X);

				streamCopyLen = last.X;
				checkLen = last.Y;

				// A leading run of at most 16 check bytes with no stream bytes and no common part
				// counts as nothing, e.g. X=0, Y=3, Common=0 adds 0 instead of 3 below.
				if (result.Length > 1 && result[0].Common == 0 && result[0].X == 0 && result[0].Y <= 16) {
					result[0].Y = 0;
				}

				for (int i = 0; i < result.Length - 1; i++) {
					// Each entry but the last adds its larger side, e.g. X=2, Y=5 adds 5.
					decodeLength += Math.Max(result[i].X, result[i].Y);
				}

				#endregion
			}

			#region TextCheck

			decodeLength += TextCheck(textBuf, textOffset, textLength);

			#endregion

			if (isFinish) {
				// On finish the carried leftovers are counted and dropped.
				decodeLength += checkLen + streamCopyLen;
				checkLen = 0;
				streamCopyLen = 0;
			}

			return decodeLength;
		}

		/// <summary>
		/// 先頭末尾の差分情報を展開します。
		/// </summary>
		/// <returns>展開した情報。</returns>
		private static SedResult[] ExpandHeadTailDiff(SedResult[] itemList, IEditGraph editGraph) {
			if (itemList.Length <= 1) {
				return itemList;
			}

			// The first pass starts at the graph's far corner and moves toward the front,
			// decreasing iLeft and iRight by each entry's Common plus X or Y.
			int iLeft = editGraph.Width;
			int iRight = editGraph.Height;
			int iLast = itemList.Length - 1;

			//左端
			for (int i = itemList.Length - 2; i >= 0; ) {
				ExpandPrevSame(ref itemList[i], ref itemList[iLast], iLeft, iRight, editGraph);

				if (itemList[iLast].Common == 0 && iLast + 1 < itemList.Length) {
					++iLast;
					iLeft += itemList[iLast].Common + itemList[iLast].X;
					iRight += itemList[iLast].Common + itemList[iLast].Y;
					// The entry left with no common run is folded into the following one by adding
					// its X and Y there.
					itemList[iLast].X += itemList[iLast - 1].X;
					itemList[iLast].Y += itemList[iLast - 1].Y;
				} else {
					iLeft -= itemList[iLast].Common + itemList[iLast].X;
					iRight -= itemList[iLast].Common + itemList[iLast].Y;
					--iLast;
					itemList[iLast] = itemList[i];
					--i;
				}
			}
			int s = iLast;

			//右端
			iLeft = 0;
			iRight = 0;
			int write = s;
			int read = s + 1;
			for (; read < itemList.Length; ) {
				ExpandNextSame(ref itemList[write], ref itemList[read], iLeft, iRight, editGraph);

				if (itemList[write].Common == 0 && write != s) {
					--write;
					iLeft -= itemList[write].Common + itemList[write].X;
					iRight -= itemList[write].Common + itemList[write].Y;
					itemList[write].X += itemList[write + 1].X;
					itemList[write].Y += itemList[write + 1].Y;
				} else {
					iLeft += itemList[write].Common + itemList[write].X;
					iRight += itemList[write].Common + itemList[write].Y;
					++write;
					itemList[write] = itemList[read];
					++read;
				}
			}
			++write;
			// The input array is returned as is when no entry was dropped.
			if (s == 0 && write == itemList.Length) {
				return itemList;
			}
			{
				var resultList = new SedResult[write - s];
				Array.Copy(itemList, s, resultList, 0, resultList.Length);
				return resultList;
			}
		}

		/// <summary>
		/// 前の共通部分を展開します。
		/// </summary>
		private static void ExpandPrevSame(ref SedResult prev, ref SedResult next, int iLeft, int iRight, IEditGraph editGraph) {
			// An entry with differing bytes on both sides keeps its position; only pure insertions
			// or deletions take common bytes.
			if (prev.X != 0 && prev.Y != 0) {
				return;
			}

			iLeft -= next.X + next.Common + prev.X;
			iRight -= next.Y + next.Common + prev.Y;

			int i = 0;
			for (; i < next.Common; ++i) {
				if (editGraph.GetValue(iLeft + i, iRight + i) == false) {
					break;
				}
			}

			prev.Common += i;
			next.Common -= i;
		}

		/// <summary>
		/// 後の共通部分を展開します。
		/// </summary>
		private static void ExpandNextSame(ref SedResult prev, ref SedResult next, int iLeft, int iRight, IEditGraph editGraph) {
			if (prev.X != 0 && prev.Y != 0) {
				return;
			}

			iLeft += prev.Common + prev.X;
			iRight += prev.Common + prev.Y;

			int i = 0;
			for (; i < prev.Common; ++i) {
				if (editGraph.GetValue(iLeft - i - 1, iRight - i - 1) == false) {
					break;
				}
			}

			prev.Common -= i;
			next.Common += i;
		}

		#endregion
	}
}
