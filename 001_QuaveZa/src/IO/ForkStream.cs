/*
 * Splits one readable stream into several forward-only readers that each see the whole content.
 * The forks share a linked list of 2048-byte blocks: the first fork to need a block fills it from
 * the source and creates the node after it, and the others copy from the same block. Blocks stay
 * reachable while any fork still points at or before them, so memory grows with the distance
 * between the slowest and the fastest fork.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace QuaveZa.IO
{
    public class ForkStream
        : Stream
    {
        public static ForkStream[] Fork(Stream stream, int count)
        {
            // All forks start on this shared, still empty node.
            var node = new DataLinkNode();
            var array = new ForkStream[count];

            for (int i = 0; i < array.Length; i++)
            {
                array[i] = new ForkStream(stream, node);
            }

            return array;
        }



        private ForkStream(Stream stream, DataLinkNode dataNode)
        {
            Debug.Assert(stream.CanRead);

            this.stream = stream;
            this.dataNode = dataNode;
            this.posInNode = 0;
        }



        public override bool CanRead { get { return true; } }
        public override bool CanWrite { get { return false; } }
        public override bool CanSeek { get { return false; } }

        public override long Length { get { return this.stream.Length; } }

        public override long Position
        {
            get
            {
                // The source position counts every block filled so far; subtracting the lengths of
                // blocks from this fork's node onward and adding its offset gives its own
                // position. With 4096 bytes read into two blocks and a fork 100 bytes into the
                // first: 4096+100-2048-2048 = 100.
                long position = this.stream.Position + this.posInNode;

                for (var node = this.dataNode; node != null; node = node.Next)
                {
                    position -= node.DataLength;
                }

                return position;
            }
            set
            {
                throw new NotSupportedException();
            }
        }



        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int done = 0;
            while (done < count)
            {
                Debug.Assert(count > 0);

                // This block is used up, so move on, creating the next node if this fork is the
                // first to get here.
                if (this.posInNode == DataBlockByte)
                {
                    if (this.dataNode.Next == null)
                    {
                        this.dataNode.Next = new DataLinkNode();
                    }

                    this.dataNode = this.dataNode.Next;
                    this.posInNode = 0;
                }

                if (this.dataNode.Data == null)
                {
                    Debug.Assert(this.posInNode == 0);
                    this.dataNode.Data = new byte[DataBlockByte];
                    int length = 0, read;
                    // Source reads may return less than asked, so the block is filled until full
                    // or until the source returns 0.
                    while (length < DataBlockByte
                        && (read = this.stream.Read(this.dataNode.Data, length, DataBlockByte - length)) > 0)
                    {
                        length += read;
                    }
                    this.dataNode.DataLength = length;
                }

                int remain = Math.Min(count - done, this.dataNode.DataLength - this.posInNode);
                Array.Copy(this.dataNode.Data, this.posInNode, buffer, offset + done, remain);
                done += remain;
                this.posInNode += remain;

                // Only the last block is short, so the source is exhausted; the call returns what
                // it has, and 0 once this fork has read everything. A 3000-byte source leaves 952
                // bytes in its second block.
                if (this.dataNode.DataLength < DataBlockByte)
                {
                    break;
                }
            }

            return done;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }



        /// <summary>
        /// Block size, and also the mark of the end: a block shorter than this is the last one.
        /// </summary>
        const int DataBlockByte = 2048;

        class DataLinkNode
        {
            public byte[] Data;
            public int DataLength;
            public DataLinkNode Next;
        }

        Stream stream;
        DataLinkNode dataNode;
        int posInNode;
    }
}
