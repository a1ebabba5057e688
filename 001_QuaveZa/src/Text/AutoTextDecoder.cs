/*
 * Picks the likely encoding of a byte stream by decoding it in parallel with every candidate
 * encoding and ranking the decoders by error count. Decode forks the stream so each TextDecoder
 * reads its own copy. A sorted list keeps the best-ranked decoder at its end, and only that
 * decoder is advanced at each step, so candidates that look better read further. GetResult splits
 * the ranking into the leading error-free decoders, ordered by the shared EncodingStatistics, and
 * the rest. Learn feeds a confirmed choice back into those statistics.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuaveZa.IO;
using QuaveZa.Collections;
using QuaveZa.Text.TextDecoders;

namespace QuaveZa.Text
{
    public class AutoTextDecoder
    {
        public static AutoTextDecoder Default
        {
            get { return DefaultImpl.Value; }
        }

        private readonly Encoding[] encodings;
        private readonly EncodingStatistics statistics;
        /// <summary>
        /// Cap on ReadSize for the first phase: the best-ranked decoder keeps reading until it
        /// passes this size or finishes.
        /// </summary>
        private static long FirstReadSize = 1024;

        public AutoTextDecoder(Encoding[] encodings, EncodingStatistics statistics)
        {
            if (encodings == null) throw new ArgumentNullException("encodings");
            if (encodings.Length <= 1) throw new ArgumentOutOfRangeException("encodings");
            if (statistics == null) throw new ArgumentNullException("statistics");

            this.encodings = encodings;
            this.statistics = statistics;
        }

        public Result Decode(System.IO.Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            return new DecodeWorker(this, stream).GetResult();
        }

        /// <summary>
        /// Every first-rank decoder whose encoding differs from the confirmed one becomes a failure
        /// case holding the text it produced, so the statistics learn the chosen text against the
        /// error-free alternatives it beat. Decoders listed only in NextEncodings are not passed
        /// on.
        /// </summary>
        public void Learn(DecodedText success, Result result)
        {
            if (success == null) throw new ArgumentNullException("success");

            List<DecodedText> failCasa = new List<DecodedText>();
            for (int i = 0; i < result.FirstDecoders.Length; i++)
            {
                TextDecoder decoder = result.FirstDecoders[i];
                if (!decoder.Encoding.Equals(success.Encoding))
                {
                    DecodedText resultText = new DecodedText();
                    resultText.Encoding = decoder.Encoding;
                    resultText.Text = decoder.Text;
                    failCasa.Add(resultText);
                }
            }
            statistics.Learn<DecodedText>(success, failCasa);
        }

        /// <summary>
        /// FirstDecoders holds the error-free decoders in statistics order, or the single best
        /// decoder when every one had errors. NextEncodings holds the encodings of the remaining
        /// decoders, best ranked first.
        /// </summary>
        public struct Result
        {
            //先読み同士で正常に読めた時のデコーダ
            public TextDecoder[] FirstDecoders;
            /// <summary>
            /// GetResult always puts at least one decoder into FirstDecoders, so index 0 exists
            /// there; a default Result has a null array.
            /// </summary>
            public TextDecoder FirstDecoder
            {
                get { return this.FirstDecoders[0]; }
            }
            public Encoding[] NextEncodings;
            public string Message;
        }
        private class DecodeWorker
        {
            /// <summary>
            /// The SortedList serves as an ordered set: the value is unused, and the key order
            /// shifts as decoders read. A node must therefore be taken out before it reads and
            /// added back afterwards, as ReadLast does.
            /// </summary>
            private SortedList<DecoderNode, EmptyType> decoders = new SortedList<DecoderNode, EmptyType>();
            private AutoTextDecoder owner;
            public DecodeWorker(AutoTextDecoder owner, System.IO.Stream stream)
            {
                this.owner = owner;
                // One forked stream per encoding lets each decoder read from the start,
                // independently of the others.
                ForkStream[] streams = ForkStream.Fork(stream, owner.encodings.Length);
                for (int i = 0; i < owner.encodings.Length; i++)
                {
                    TextDecoder decoder = TextDecoderFactory.GetInstance(owner.encodings[i]);
                    decoder.Init(streams[i]);
                    decoders.Add(new DecoderNode(decoder, i), EmptyType.Instance);
                }

                // There are three phases. First the leading decoder reads until it passes
                // FirstReadSize or finishes. Then whichever decoder now leads gets one Read with
                // no size or error limit. Last, reading continues with no size cap until the
                // leading decoder finishes.
                ReadAll(FirstReadSize);
                ReadLast(long.MaxValue, long.MaxValue);
                ReadAll(long.MaxValue);
            }
            public Result GetResult()
            {
                ListOp<DecoderNode> nodes = ListOp.Of(this.decoders.Keys).Reverse();
                // The nodes are now best first, so index counts the leading decoders with zero
                // errors; for example, error counts 0, 0, 3, 5 give 2.
                int index = nodes.IndexOf(delegate(DecoderNode i)
                {
                    return i.Decoder.ErrorCount != 0;
                });
                // With no errors anywhere, every decoder counts as first rank; if even the best
                // has errors, index becomes 1 so the best one still leads.
                if (index == -1)
                {
                    index = this.decoders.Keys.Count;
                }
                if (index == 0)
                {
                    index = 1;
                }

                StringBuilder messaeg = new StringBuilder();

                List<TextDecoder> nexts = new List<TextDecoder>();
                foreach (var group in nodes.Limit(index)
                    .Select(delegate(DecoderNode i)
                    {
                        return new DecodedText<DecoderNode>()
                        {
                            Encoding = i.Decoder.Encoding,
                            Text = i.Decoder.Text,
                            Tag = i,
                        };
                    }).GroupByAs<int>(delegate(DecodedText<DecoderNode> i)
                    {
                        // Decoders reporting ExistSpecificPattern form one group and the rest
                        // another. Within each group, candidates return to constructor order by
                        // Index before statistics.Sort ranks them and may append to the message.
                        if (i.Tag.Decoder.ExistSpecificPattern == true)
                        {
                            return 0;
                        }
                        return 1;
                    }))
                {
                    DecodedText<DecoderNode>[] items = group.SortAs<int>(delegate(DecodedText<DecoderNode> i)
                    {
                        return i.Tag.Index;
                    })
                    .ToArray();

                    owner.statistics.Sort(items, messaeg);

                    nexts.AddRange(ListOp.Of(items).Select(delegate(DecodedText<DecoderNode> i)
                    {
                        return i.Tag.Decoder;
                    }));
                }

                Result result = new Result();
                result.FirstDecoders = nexts.ToArray();

                // Decoders past the first index are reported only by encoding, still best first.
                nodes = nodes.Subset(index);
                result.NextEncodings = nodes.Select(delegate(DecoderNode i)
                {
                    return i.Decoder.Encoding;
                })
                .ToArray();

                // The message ends with one line per decoder giving its encoding name and error
                // count, first-rank decoders first.
                foreach (TextDecoder decoder in result.FirstDecoders)
                {
                    messaeg.AppendLine(string.Format("{0}:Error={1}", decoder.Encoding.EncodingName, decoder.ErrorCount));
                }
                foreach (DecoderNode node in nodes)
                {
                    messaeg.AppendLine(string.Format("{0}:Error={1}", node.Decoder.Encoding.EncodingName, node.Decoder.ErrorCount));
                }

                result.Message = messaeg.ToString();

                return result;
            }
            private void ReadAll(long maxReadSize)
            {
                while (true)
                {
                    // The last key is the best-ranked decoder. Stop when it has finished or has
                    // already read past the cap. Otherwise advance it, using its current error
                    // count as the error limit, and look again, because the ranking may have
                    // changed.
                    DecoderNode last = this.decoders.Keys[this.decoders.Count - 1];
                    if (last.Decoder.IsFinished) break;
                    if (last.Decoder.ReadSize > maxReadSize) return;

                    ReadLast(maxReadSize, last.Decoder.ErrorCount);
                }
            }
            private void ReadLast(long maxReadSize, long maxErrorCount)
            {
                DecoderNode last = this.decoders.Keys[this.decoders.Count - 1];
                // Removing the node before Read matters because Read changes ErrorCount and
                // ReadSize, which the sort depends on; re-adding it places the node where its new
                // counts rank it.
                this.decoders.RemoveAt(this.decoders.Count - 1);
                last.Decoder.Read(maxReadSize, maxErrorCount);
                this.decoders.Add(last, EmptyType.Instance);
            }
        }
        private class DecoderNode : IComparable<DecoderNode>
        {
            public readonly TextDecoder Decoder;
            public readonly int Index;

            public DecoderNode(TextDecoder decoder, int index)
            {
                this.Decoder = decoder;
                this.Index = index;
            }

            /// <summary>
            /// The comparisons are reversed, so the fewest errors sort last, then the smallest
            /// ReadSize, then the lowest Index. For example, a node with 0 errors sorts after one
            /// with 2. The Index tie-break keeps distinct nodes from comparing equal, which
            /// SortedList would reject as a duplicate key.
            /// </summary>
            public int CompareTo(DecoderNode other)
            {
                int result;
                result = other.Decoder.ErrorCount.CompareTo(this.Decoder.ErrorCount);
                if (result != 0) return result;

                result = other.Decoder.ReadSize.CompareTo(this.Decoder.ReadSize);
                if (result != 0) return result;

                return other.Index.CompareTo(this.Index);
            }
        }

        /// <summary>
        /// The static constructor runs on first use of Default and builds the shared instance once.
        /// Names the platform cannot resolve are skipped, so the candidate list depends on which
        /// encodings are available.
        /// </summary>
        private static class DefaultImpl
        {
            public static readonly AutoTextDecoder Value;

            static DefaultImpl()
            {
                string[] names = new string[] { "UTF-8", "SHIFT-JIS", "ISO-2022-JP", "EUC-JP", "UTF-16", "UTF-16BE" };
                var encodings = new List<Encoding>();
                foreach (string name in names)
                {
                    try
                    {
                        encodings.Add(Encoding.GetEncoding(name));
                    }
                    catch
                    {
                    }
                }
                if (encodings.Count == 0)
                {
                    encodings.Add(Encoding.ASCII);
                }
                Value = new AutoTextDecoder(encodings.ToArray(), EncodingStatistics.Default);
            }
        }
    }
}
