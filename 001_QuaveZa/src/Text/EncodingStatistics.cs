/*
 * Learns and applies pairwise statistics for choosing between candidate decodings of the same
 * bytes. For each pair of code pages, keyed with the lower page first, a value holds four records
 * of character documents: success and failure samples for each side. Learn adds samples under the
 * write lock. Sort reads them under the read lock, turns every pair of candidates into a weighted
 * arc, and orders the candidates through strong components and a topological sort. A value may
 * exist only as a null placeholder for a file in the folder and is read from disk on first use.
 * Flush, SaveAs, SaveTo and Dump either write values out or load them all first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using QuaveZa.Algorithm;
using QuaveZa.Collections;
using QuaveZa.Algorithm.Graph;
using QuaveZa.IO;
using QuaveZa.Text;
using QuaveZa.Text.TextDecoders;
using System.Runtime.Serialization;
using System.Threading;

namespace QuaveZa.Text
{
    /// <summary>
    /// 文書のエンコーディングの判定に使用する統計情報を保管するクラスです。
    /// </summary>
    [Serializable]
    public class EncodingStatistics
    {
        /// <summary>
        /// Folder of per-pair .db files; null means the statistics live only in memory, so Flush
        /// does nothing. It is not serialized and is cleared after deserialization.
        /// </summary>
        [NonSerialized]
        private string dbFolder;
        /// <summary>
        /// Holds the shared default instance apart from EncodingStatistics itself; it is built from
        /// the embedded default data and has no folder.
        /// </summary>
        private class DefaultImpl
        {
            public static EncodingStatistics Value = new EncodingStatistics(true);
        }
        /// <summary>
        /// <see cref="TextDecoderResource.DefaultDB"/> から初期化を行った初期状態の <see cref="EncodingStatistics"/> を取得します。
        /// </summary>
        public static EncodingStatistics Default
        {
            get
            {
                return DefaultImpl.Value;
            }
        }
        /// <summary>
        /// <see cref="EncodingStatistics"/> の新しいインスタンスを空の状態で初期化します。
        /// </summary>
        public EncodingStatistics()
            : this(false)
        {

        }

        /// <summary>
        /// <see cref="EncodingStatistics"/> の新しいインスタンスを索引ファイルの状態で初期化します。
        /// </summary>
        /// <param name="useDefaultDB"> true のとき プロジェクト作成時 に作成した索引ファイル (配布用) を基に <see cref="EncodingStatistics"/> を初期化します。</param>
        public EncodingStatistics(bool useDefaultDB)
            : this(useDefaultDB, null)
        {
        }
        /// <summary>
        /// <see cref="EncodingStatistics"/> の新しいインスタンスを索引ファイルの状態で初期化します。
        /// </summary>
        /// <param name="useDefaultDB"> true のとき プロジェクト作成時 に作成した索引ファイル (配布用) を基に <see cref="EncodingStatistics"/> を初期化します。</param>
        /// <param name="dbFolder">索引ファイルが存在するフォルダを指定します。存在しない場合は新規に作成されます。 null のとき dbFolder は無視されます。</param>
        public EncodingStatistics(bool useDefaultDB, string dbFolder)
        {
            this.dbFolder = dbFolder;
            if (dbFolder != null)
            {
                // When the folder already exists, its files stand in for the embedded default
                // data, so useDefaultDB is dropped. A folder that has to be created starts empty,
                // so the default data is still loaded if it was asked for.
                if (Directory.Exists(dbFolder))
                {
                    useDefaultDB = false;
                }
                else
                {
                    Directory.CreateDirectory(dbFolder);
                }
            }


            // LoadFrom replaces the whole dictionary, which is why it must run before the folder
            // scan below adds entries.
            if (useDefaultDB)
            {
                using (Stream stream = new MemoryStream(TextDecoderResource.DefaultDB))
                {
                    LoadFrom(stream);
                }
            }

            if (dbFolder != null)
            {
                // Only names of the form A-B.db with A below B are registered, matching what
                // BaysDBKey.ToFileName writes. For example, 932-65001.db gives key (932, 65001),
                // while 65001-932.db is ignored. The entry is set to null as a placeholder,
                // replacing any default value for that pair, and is read from the file on first
                // use.
                Regex reg = new Regex("^([0-9]+)-([0-9]+).db$");
                foreach (string path in Directory.GetFiles(dbFolder))
                {
                    Match match = reg.Match(Path.GetFileName(path));
                    if (match.Success)
                    {
                        int codePageA = int.Parse(match.Groups[1].Value);
                        int codePageB = int.Parse(match.Groups[2].Value);
                        if (codePageA < codePageB)
                        {
                            db[new BaysDBKey(codePageA, codePageB)] = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Identifies a pair of code pages with CodePage1 strictly below CodePage2, so both orders
        /// of one pair share one dictionary entry and one file.
        /// </summary>
        [Serializable]
        private struct BaysDBKey
        {
            public int CodePage1;
            public int CodePage2;
            public BaysDBKey(int codePage1, int codePage2)
            {
                Debug.Assert(codePage1 < codePage2);
                CodePage1 = codePage1;
                CodePage2 = codePage2;
            }
            /// <summary>
            /// Orders its arguments: Create(65001, 932) and Create(932, 65001) both give (932,
            /// 65001). Equal pages would fail the assert, so callers skip or reject them.
            /// </summary>
            public static BaysDBKey Create(int codePageA, int codePageB)
            {
                return new BaysDBKey(Math.Min(codePageA, codePageB), Math.Max(codePageA, codePageB));
            }
            public string ToFileName()
            {
                return string.Format("{0}-{1}.db", CodePage1, CodePage2);
            }
            /// <summary>
            /// Turns the code pages into encoding names for the readable backup written by Dump.
            /// </summary>
            public BaysDBKeyData Dump()
            {
                return new BaysDBKeyData()
                {
                    EncodingName1 = Encoding.GetEncoding(CodePage1).EncodingName,
                    EncodingName2 = Encoding.GetEncoding(CodePage2).EncodingName,
                };
            }
        }
        /// <summary>
        /// <see cref="EncodingStatistics.Dump(string)"/> のバックアップを取る為のクラスです。
        /// </summary>
        public class BaysDBKeyData
        {
            public string EncodingName1;
            public string EncodingName2;
        }
        /// <summary>
        /// Statistics for one code-page pair. db1 is for text decoded with the lower page and db2
        /// for the higher page. In each array, index 0 gathers text from decodings that were
        /// correct and index 1 gathers text from decodings that were wrong.
        /// </summary>
        [Serializable]
        private class BaysDBValue
        {
            /// <summary>
            /// Marks a value that Flush still has to write. It is not serialized, so it reads false
            /// after deserialization until LoadFrom or Learn sets it.
            /// </summary>
            [NonSerialized]
            public bool Modified;
            public BaysDBValue()
            {
                this.db1 = new BaysRecord<char>[2];
                this.db1[0] = new BaysRecord<char>();
                this.db1[1] = new BaysRecord<char>();
                this.db2 = new BaysRecord<char>[2];
                this.db2[0] = new BaysRecord<char>();
                this.db2[1] = new BaysRecord<char>();
            }
            private BaysRecord<char>[] db1;
            private BaysRecord<char>[] db2;
            /// <summary>
            /// successIs1 is true when the correct decoding used the lower page. In that case the
            /// correct text goes into the lower page's success record and the wrong text into the
            /// higher page's failure record; otherwise the roles swap.
            /// </summary>
            public void Learn(IEnumerable<char> success, IEnumerable<char> failure, bool successIs1)
            {
                if (successIs1)
                {
                    db1[0].Add(success);
                    db2[1].Add(failure);
                }
                else
                {
                    db2[0].Add(success);
                    db1[1].Add(failure);
                }
            }
            /// <summary>
            /// Callers pass candidates in array order, so the pages may arrive reversed. The swap
            /// lines each document up with its page's records while keeping its array index with
            /// it.
            /// </summary>
            public WeightedArc<int> GetResult(int index1, int codePage1, IEnumerable<char> document1, int index2, int codePage2, IEnumerable<char> document2)
            {
                Debug.Assert(index1 < index2);
                if (codePage1 > codePage2)
                {
                    BasicUtility.Swap(ref index1, ref index2);
                    BasicUtility.Swap(ref codePage1, ref codePage2);
                    BasicUtility.Swap(ref document1, ref document2);
                }
                // a combines evidence that side 1 is correct and side 2 is wrong, and b the
                // opposite. With result1 = [0.6, 0.2] and result2 = [0.1, 0.5], a = sqrt(0.30) ≈
                // 0.548, b = sqrt(0.02) ≈ 0.141, and weight ≈ 0.407 / 0.689 ≈ 0.59.
                double[] result1 = BaysRecord<char>.GetResults(db1, document1);
                double[] result2 = BaysRecord<char>.GetResults(db2, document2);
                double a = Math.Sqrt(result1[0] * result2[1]);
                double b = Math.Sqrt(result1[1] * result2[0]);
                double weight = (a - b) / (a + b);
                // The arc leaves the favoured index and carries a non-negative weight; a weight of
                // exactly 0 takes the else branch, from index2 to index1.
                if (weight > 0.0)
                {
                    return new WeightedArc<int>(index1, index2, weight);
                }
                else
                {
                    return new WeightedArc<int>(index2, index1, -weight);
                }
            }
            /// <summary>
            /// Exposes the four records in the public backup form, named by page side and outcome.
            /// </summary>
            public BaysDBValueData Dump()
            {
                return new BaysDBValueData()
                {
                    Success1 = db1[0].Dump(),
                    Failure1 = db1[1].Dump(),
                    Success2 = db2[0].Dump(),
                    Failure2 = db2[1].Dump(),
                };
            }
        }
       /// <summary>
       /// <see cref="EncodingStatistics.Dump(string)"/> のバックアップを取る為のクラスです。
       /// </summary>
        public class BaysDBValueData
        {
            public BaysRecordData<char> Success1;
            public BaysRecordData<char> Failure1;
            public BaysRecordData<char> Success2;
            public BaysRecordData<char> Failure2;
        }
        /// <summary>
        /// Maps each known pair to its statistics; a null value is a placeholder for an unread file
        /// in dbFolder. Of the instance's fields, only this one is serialized.
        /// </summary>
        private Dictionary<BaysDBKey, BaysDBValue> db = new Dictionary<BaysDBKey, BaysDBValue>();
        [NonSerialized]
        private BaysRecordConfig recordConfig = new BaysRecordConfig();
        [NonSerialized]
        private ReaderWriterLock rwLock = new ReaderWriterLock();
        /// <summary>
        /// <paramref name="texts"/> 内の <see cref="DecodedText"/> の文字数による統計情報を基にソートを行います。
        /// </summary>
        /// <param name="texts">ソートするコレクションを指定します。</param>
        public void Sort<T>(T[] texts)
            where T: DecodedText
        {
            Sort(texts, null);
        }
        /// <summary>
        /// <paramref name="texts"/> 内の <see cref="DecodedText"/> の文字数による統計情報を基にソートを行います。
        /// </summary>
        /// <param name="texts">ソートするコレクションを指定します。</param>
        /// <param name="message">
        /// null でない場合は、統計情報による判定点のみの解説文が追記されます。
        /// 統計情報以外の判定による情報は含まれていません。これは闇雲に学習を進めない為の配慮です。
        /// </param>
        public void Sort<T>(T[] texts, StringBuilder message)
            where T: DecodedText
        {
            if (texts == null)
            {
                throw new ArgumentNullException("texts");
            }
            // Zero or one candidate needs no ordering.
            if (texts.Length <= 1)
            {
                return;
            }
            // The documents are built outside the lock; arc indices below are positions in this
            // input order.
            var docs = new IEnumerable<char>[texts.Length];
            int[] indexList = new int[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                docs[i] = recordConfig.ToBaysRecordDocument(texts[i].Text);
                indexList[i] = i;
            }
            List<WeightedArc<int>> arcs = new List<WeightedArc<int>>();
            using (ReadLock())
            {
                // Each unordered pair is compared once, and every text needs a non-null Encoding
                // here. Pairs with the same code page, or with no learned statistics, contribute
                // no arc, so such candidates are ordered only through other arcs.
                for (int i = 0; i < texts.Length; i++)
                {
                    for (int j = i + 1; j < texts.Length; j++)
                    {
                        int i2 = texts[i].Encoding.CodePage;
                        int j2 = texts[j].Encoding.CodePage;
                        if (i2 != j2)
                        {
                            // write is false, so an unknown pair is not added to db.
                            BaysDBValue db = GetBaysDBValue(BaysDBKey.Create(i2, j2), false);
                            if (db != null)
                            {
                                arcs.Add(db.GetResult(i, i2, docs[i], j, j2, docs[j]));
                            }
                        }
                    }
                }
            }
            // Candidates that beat one another in a cycle fall into one strong component. Each
            // component is ordered internally by its arcs, and the components are then sorted
            // topologically.
            var result = GraphAlgorithm.GroupByStrongComponent(indexList, arcs);
            foreach (var comp in result)
            {
                GraphAlgorithm.SortInStrongComponent(comp.Value, arcs);
            }
            var resu = GraphAlgorithm.TopologicalSort(result, null);
            // resu[i] is the input position placed at position i, and codeArray is read with those
            // positions both here and in the message.
            var codeArray = ListAlgorithm.ToArray(texts);
            for (int i = 0; i < codeArray.Length; i++)
            {
                texts[i] = codeArray[resu[i]];
            }
            

            // The message lists every arc as Prev >> Next with its weight, in comparison order.
            if (message == null) return;

            message.AppendLine();
            message.AppendLine("統計情報による比較：");

            foreach (var item in arcs)
            {
                message.AppendLine(string.Format("{0} >> {1} :{2:0.00}", codeArray[item.Prev].Encoding.EncodingName, codeArray[item.Next].Encoding.EncodingName, item.Weight));
            }
            message.AppendLine();
        }

        /// <summary>
        /// 統計情報を一つ学習します。
        /// </summary>
        /// <param name="success"> <see cref="DecodedText" /> の要素です。 </param>
        /// <param name="failures"> <see cref="DecodedText" /> の要素です。 </param>
        public void Learn<T>(T success , IEnumerable<T> failures)
            where T : DecodedText
        {
            // success is not checked for null. A failure whose code page equals success's throws
            // InvalidOperationException, and failures already learned before it stay learned.
            if (failures == null) throw new ArgumentNullException("failures");
            char[] successDocument = recordConfig.ToBaysRecordDocument(success.Text);
            int successPage = success.Encoding.CodePage;
            using (WriteLock())
            {
                foreach (var failure in failures)
                {
                    int failurePage = failure.Encoding.CodePage;
                    if (successPage == failurePage)
                    {
                        throw new InvalidOperationException();
                    }
                    char[] failureDocument = recordConfig.ToBaysRecordDocument(failure.Text);
                    // write is true, so the first sample for a pair creates an empty value. A
                    // placeholder is read from its file first, so new samples add to the stored
                    // ones.
                    BaysDBValue db = GetBaysDBValue(BaysDBKey.Create(successPage, failurePage), true);
                    db.Learn(successDocument, failureDocument, successPage < failurePage);
                    // Marks the value for the next Flush.
                    db.Modified = true;
                }
            }
        }
        /// <summary>
        /// 現在の状態を索引ファイルに保存します。
        /// </summary>
        public void Flush()
        {
            // Only values already in memory and modified are written; null placeholders still
            // match their files.
            if (dbFolder == null) return;
            using (ReadLock())
            {
                foreach (var pair in db)
                {
                    if (pair.Value != null && pair.Value.Modified)
                    {
                        SaveBaysDB(pair.Key, pair.Value);
                        pair.Value.Modified = false;
                    }
                }
            }
        }
        /// <summary>
        /// Writes every pair to the given folder, reading placeholders from the current folder
        /// first. The instance keeps its own dbFolder for Flush and later loads.
        /// </summary>
        public void SaveAs(string dbFolder)
        {
            if (dbFolder == null) throw new ArgumentNullException("dbFolder");
            if (!Directory.Exists(dbFolder))
            {
                Directory.CreateDirectory(dbFolder);
            }

            using (ReadLock())
            {
                foreach (var pair in new List<KeyValuePair<BaysDBKey, BaysDBValue>>(db))
                {
                    BaysDBValue value = pair.Value;
                    if (value == null)
                    {
                        value = LoadBaysDB(pair.Key);
                        db[pair.Key] = value;
                    }
                    SaveBaysDB(pair.Key, value, ToFilePath(pair.Key, dbFolder));
                }
            }
        }
        /// <summary>
        /// 索引ファイルをストリームから読み込みます。
        /// </summary>
        /// <param name="stream">ディサリアライズ対象の <see cref="Stream"/> を指定します。</param>
        public void LoadFrom(Stream stream)
        {
            // Replaces the whole dictionary and marks every value modified, so the next Flush
            // writes all of them to the folder.
            BinaryFormatter bf = new BinaryFormatter();
            using (WriteLock())
            {
                db = ((Dictionary<BaysDBKey, BaysDBValue>)bf.Deserialize(stream));
                SetModifiedBaysDBAll();
            }
        }
        /// <summary>
        /// 索引ファイルをストリームに保存します。
        /// </summary>
        /// <param name="stream">シリアライズ先の <see cref="Stream"/> を指定します。</param>
        public void SaveTo(Stream stream)
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (ReadLock())
            {
                // Placeholders are read first so that the serialized dictionary holds real values
                // rather than nulls.
                LoadBaysDBAll();
                bf.Serialize(stream, db);
            }
        }
        /// <summary>
        /// 索引ファイルの内容をバックアップ用に <paramref name="filePath"/> へ保存します。
        /// </summary>
        public void Dump(string filePath)
        {
            var list = new List<ValuePair<BaysDBKeyData, BaysDBValueData>>();
            using (ReadLock())
            {
                // Every placeholder is loaded first, so pair.Value below is never null.
                LoadBaysDBAll();
                foreach (var pair in db)
                {
                    var data = new ValuePair<BaysDBKeyData, BaysDBValueData>(pair.Key.Dump() , pair.Value.Dump());
                    list.Add(data);
                }
            }
            IOUtility.SaveTo(list.ToArray(), filePath);
        }
        /// <summary>
        /// Returns the value for key, reading a placeholder from disk and caching it in db. A
        /// missing key gives null when write is false and a new empty value when it is true.
        /// </summary>
        private BaysDBValue GetBaysDBValue(BaysDBKey key, bool write)
        {
            BaysDBValue result;
            if (db.TryGetValue(key, out result))
            {
                if (result == null)
                {
                    result = LoadBaysDB(key);
                    db[key] = result;
                }
            }
            else
            {
                if (!write) return null;
                result = new BaysDBValue();
                db[key] = result;
            }
            return result;
        }
        /// <summary>
        /// Opens the pair's file in dbFolder; a placeholder is registered only for a file found
        /// there at construction.
        /// </summary>
        private BaysDBValue LoadBaysDB(BaysDBKey key)
        {
            using (FileStream fs = new FileStream(ToFilePath(key), System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                BinaryFormatter bf = new BinaryFormatter();
                BaysDBValue value = (BaysDBValue)bf.Deserialize(fs);
                return value;
            }
        }
        private void SaveBaysDB(BaysDBKey key, BaysDBValue value)
        {
            SaveBaysDB(key, value, ToFilePath(key));
        }
        private void SaveBaysDB(BaysDBKey key, BaysDBValue value, string path)
        {
            if (value == null) throw new ArgumentNullException("value");
            // FileMode.Create overwrites an existing file.
            using (FileStream fs = new FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fs, value);
            }
        }
        private string ToFilePath(BaysDBKey key)
        {
            return ToFilePath(key, dbFolder);
        }
        private string ToFilePath(BaysDBKey key, string dbFolder)
        {
            return Path.Combine(dbFolder, key.ToFileName());
        }
        private void LoadBaysDBAll()
        {
            // Iterates over a snapshot, because assigning into db while enumerating it directly
            // would throw.
            foreach (var pair in new List<KeyValuePair<BaysDBKey, BaysDBValue>>(db))
            {
                if (pair.Value == null)
                {
                    db[pair.Key] = LoadBaysDB(pair.Key);
                }
            }
        }
        private void SetModifiedBaysDBAll()
        {
            foreach (var pair in db)
            {
                db[pair.Key].Modified = true;
            }
        }
        /// <summary>
        /// Runs when the instance itself is serialized, so placeholders are filled before db is
        /// written.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            LoadBaysDBAll();
        }
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Non-serialized fields come back null and are rebuilt here; dbFolder is cleared, so
            // the copy lives in memory only.
            recordConfig = new BaysRecordConfig();
            dbFolder = null;
            rwLock = new ReaderWriterLock();
        }
        /// <summary>
        /// Takes the shared lock, waiting without limit, and returns a handle whose Dispose
        /// releases it, for use in a using block.
        /// </summary>
        private IDisposable ReadLock()
        {
            rwLock.AcquireReaderLock(Timeout.Infinite);
            return new Disposable(delegate()
            {
                rwLock.ReleaseReaderLock();
            });
        }
        /// <summary>
        /// Exclusive counterpart of ReadLock; LoadFrom and Learn take it because they change db.
        /// </summary>
        private IDisposable WriteLock()
        {
            rwLock.AcquireWriterLock(Timeout.Infinite);
            return new Disposable(delegate()
            {
                rwLock.ReleaseWriterLock();
            });
        }
    }
}
