/*
 * Checks the binary record format from both ends. TestRecord saves and loads its fields in a fixed
 * order with a version number in front. The tests write through pooled StreamingManagerReuse
 * writers and read back with StreamingManager. They pin the exact bytes of the number, string,
 * date and byte-array encodings, and check null entries, the truncation flag and reused instances
 * in arrays. They also cover the encrypt-then-deflate reply path and the rejection of unknown
 * versions, and check SQLCache for sorted key order, lookup by key and row id, and in-place
 * updates.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Torlatec.Common;
using Xunit;

namespace TorlatecCommon.Tests
{
    /// <summary>
    /// A record in the style of the entities: version 1 lacks Amount, a client above API 80 gets
    /// version 2, and other versions are refused.
    /// </summary>
    public class TestRecord : TorlatecBaseEntity, IdKey
    {
        /// <summary>
        /// Fields are public so tests can fill and inspect a record directly; CompanyId is never
        /// written to the stream and comes from the reader instead.
        /// </summary>
        public int _CompanyId, _RowId;
        public string _Key, _Name;
        public double _Amount;
        public DateTime _Date, _Stamp;
        public byte[] _Data;

        public int CompanyId { get { return _CompanyId; } }
        public int RowId { get { return _RowId; } }
        public string KeyStr { get { return _Key; } }
        public string KeyName { get { return _Name; } }
        public Type BaseEntityType() { return typeof(TestRecord); }
        public int ClassId() { return 9000; }
        /// <summary>
        /// For example a reader given API 88 gets version 2, and one given API 60 gets version 1.
        /// </summary>
        public int Version(int ClientAPIVersion) { return ClientAPIVersion > 80 ? 2 : 1; }

        /// <summary>
        /// The write order must match loadFields exactly, since the stream holds no field names;
        /// the amount goes last, so version 1 is the version 2 layout cut short.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.write(_Key);
            w.write(_Name);
            w.writeSmallDate(_Date);
            w.writeSmallDateTime(_Stamp);
            w.writeBytes(_Data);
            if (SaveVersion >= 2)
                w.writeMoney(_Amount);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 1 and 2 are accepted; WrongVersionIsRejected feeds 3 and expects a
            // VersionException carrying that number.
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);
            // Taken from the reader, so the company passed to CreateClass lands here, as 12 does
            // in the first test.
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Key = r.readString();
            _Name = r.readString(_Name);
            _Date = r.readSmallDate();
            _Stamp = r.readSmallDateTime();
            _Data = r.readBytes();
            // Version 1 data has no amount, so the field is set to zero rather than kept from an
            // earlier load.
            _Amount = SavedWithVersion >= 2 ? r.readMoney() : 0d;
        }
    }

    public class CoreFormatTests
    {
        static TestRecord Rec(int id, string key) =>
            new TestRecord { _RowId = id, _Key = key, _Name = "Name " + key, _Amount = -19.99, _Date = new DateTime(2024, 3, 15), _Stamp = new DateTime(2024, 3, 15, 13, 45, 7), _Data = new byte[] { 16, 0, 255 } };

        /// <summary>
        /// Runs the action on a fresh pooled writer and returns everything it wrote as a byte
        /// array.
        /// </summary>
        static byte[] Bytes(Action<StreamingManagerReuse> write)
        {
            var cs = StreamingManagerReuse.Create();
            write(cs);
            return cs.ToByteArrayAndExit();
        }

        [Fact]
        public void EntityWrittenAndReadBackEqual()
        {
            var org = Rec(7, "ÆØÅ-1");
            var buf = Bytes(w => w.ToStream(org));
            // The first byte is the writeNum form of the version, so shifting out the low bit
            // gives 2; that also shows the default writer reports an API version above 80.
            Assert.Equal(2, buf[0] >> 1);   // the version leads the record

            // The 88 is the reading API version and 12 becomes the reader's company id.
            var copy = (TestRecord)StreamingManager.CreateClass(typeof(TestRecord), buf, 88, 12);
            Assert.Equal(12, copy.CompanyId);
            Assert.Equal(new object[] { 7, "ÆØÅ-1", "Name ÆØÅ-1", -19.99, org._Date, org._Stamp }, new object[] { copy._RowId, copy._Key, copy._Name, copy._Amount, copy._Date, copy._Stamp });
            Assert.Equal(org._Data, copy._Data);

            // An older client gets version 1, which has no amount.
            var old = StreamingManagerReuse.Create();
            // 60 is not above 80, so Version gives 1 and saveFields leaves the amount out.
            old.ClientAPIVersion = 60;
            old.ToStream(org);
            Assert.Equal(0d, ((TestRecord)StreamingManager.CreateClass(typeof(TestRecord), old.ToByteArrayAndExit(), 60, 0))._Amount);
        }

        [Fact]
        public void FieldEncodingsKeepTheirBytes()
        {
            // The expected bytes fit a zigzag mapping followed by seven-bit groups: -1 becomes 1
            // and 1 becomes 2. 300 becomes 600, written as 0xD8 (low seven bits 0x58 plus the
            // continue bit) and then 0x04.
            Assert.Equal(new byte[] { 0, 1, 2, 0xD8, 0x04 }, Bytes(w => { w.writeNum(0); w.writeNum(-1); w.writeNum(1); w.writeNum(300); }));
            // Null and empty both come out as a single 0, so they cannot be told apart after
            // reading; "æ" is a length of 2 followed by its two UTF-8 bytes.
            Assert.Equal(new byte[] { 0, 0, 2, 0xC3, 0xA6 }, Bytes(w => { w.write((string)null); w.write(""); w.write("æ"); }));
            // 0x4F 0x15 is 5455 in little-endian order, the value DateTests expects from
            // SmallDate.Pack for the same day.
            Assert.Equal(new byte[] { 0, 0x4F, 0x15, 0 }, Bytes(w => { w.writeSmallDate(DateTime.MinValue); w.writeSmallDate(new DateTime(2024, 3, 15)); w.writeMoney(0); }));

            // The BinaryWriter forms write the same bytes as the writer's own.
            var cs = StreamingManagerReuse.Create();
            BinaryWriter bw = cs;
            StreamingManager.writeNum(300, bw);
            // BinaryWriter.Write(string) puts a seven-bit length before the UTF-8 bytes, which
            // here matches the writer's own string form.
            bw.Write("æ");
            // The length 1 appears as 2, its writeNum form, before the byte 9.
            StreamingManager.writeBytes(new byte[] { 9 }, bw);
            Assert.Equal(new byte[] { 0xD8, 0x04, 2, 0xC3, 0xA6, 2, 9 }, cs.ToByteArrayAndExit());
        }

        [Fact]
        public void ArraysNullsAndSmallDates()
        {
            // The third record leaves key, data and stamp unset to check that empty values survive
            // the round trip.
            var recs = new[] { Rec(1, "A"), null, new TestRecord { _RowId = 3, _Date = new DateTime(2005, 2, 28) } };
            var all = (TestRecord[])StreamingManager.ToArray(typeof(TestRecord), Bytes(w => w.ToStream(recs)), 88, 5);
            Assert.Equal(3, all.Length);
            Assert.Null(all[1]);
            Assert.Null(all[2]._Key);
            Assert.Null(all[2]._Data);
            Assert.Equal(DateTime.MinValue, all[2]._Stamp);
            Assert.Equal(new DateTime(2005, 2, 28), all[2]._Date);

            // With false the null entry is not written, so only rows 1 and 3 come back.
            var skipped = StreamingManager.ToArray(typeof(TestRecord), Bytes(w => w.ToStream(recs, false)), 88, 5);
            Assert.Equal(new[] { 1, 3 }, skipped.Cast<TestRecord>().Select(r => r._RowId));

            // A cut off query result marks the reader, and the records still read.
            var truncated = StreamingManagerReuse.Create(Bytes(w => { w.QueryTruncated = true; w.ToStream(recs, false); w.writeByte(7); }));
            // ToArray stops after the records, so the trailing byte 7 is still there to read next.
            Assert.Equal(2, truncated.ToArray(typeof(TestRecord)).Length);
            Assert.True(truncated.QueryTruncated);
            Assert.Equal(7, truncated.readByte());
            truncated.Release();

            // Replies are read into the records that were sent.
            var sent = new TorlatecBaseEntity[] { new TestRecord(), new TestRecord() };
            // This overload loads into the given instances, so the returned array holds the same
            // objects and their fields change.
            var updated = StreamingManager.ToArray(sent, Bytes(w => w.ToStream(new[] { Rec(4, "D"), Rec(5, "E") })), 88, 5);
            Assert.Same(sent[1], updated[1]);
            Assert.Equal(5, ((TestRecord)sent[1])._RowId);
        }

        [Fact]
        public void EncryptedAndCompressedRepliesRoundTrip()
        {
            var payload = Bytes(w => w.ToStream(Enumerable.Range(1, 50).Select(i => Rec(i, "K" + i))));

            var enc = Encryption.Encrypt(payload, 0x1234567);
            Assert.Equal(payload.Length, enc.Length);
            Assert.NotEqual(payload, enc);
            Assert.Equal(payload, Encryption.Decrypt(enc, 0x1234567));
            // Key 0 leaves the bytes as they are.
            Assert.Equal(payload, Encryption.Decrypt(payload, 0));   // internal calls are plain

            // The server deflates; the client inflates into a writer and swaps it to read.
            var packed = StreamingManagerReuse.Create();
            // leaveOpen is true so packed stays usable after the DeflateStream is disposed, and
            // disposing it is what writes the final compressed block.
            using (var z = new DeflateStream(packed, CompressionMode.Compress, true))
                z.Write(payload, 0, payload.Length);
            var reply = Encryption.Encrypt(packed.ToByteArrayAndExit(), 99);

            var input = StreamingManagerReuse.Create(Encryption.Decrypt(reply, 99));
            var output = StreamingManagerReuse.Create(0, reply.Length << 2, null);
            using (var z = new DeflateStream(input, CompressionMode.Decompress, true))
                z.CopyTo(output);
            input.Release();
            // The bytes were copied into output as a writer, so it must be switched to reading
            // before ToArray can see them.
            output.SwapFromWriteToRead();
            var recs = output.ToArray(typeof(TestRecord));
            output.Release();
            Assert.Equal(50, recs.Length);
            Assert.Equal("K50", ((TestRecord)recs[49])._Key);
        }

        [Fact]
        public void WrongVersionIsRejected()
        {
            // A version of 3 followed by a row id; loadFields refuses it before reading any field.
            var buf = Bytes(w => { w.writeNum(3); w.writeNum(1); });
            var ex = Assert.Throws<VersionException>(() => StreamingManager.CreateClass(typeof(TestRecord), buf, 88, 0));
            Assert.Equal(3, ex.Version);
            // 0x80 has the continue bit set with no byte after it, so readNum runs off the end.
            Assert.Throws<EndOfStreamException>(() => StreamingManagerReuse.Create(new byte[] { 0x80 }).readNum());
        }

        [Fact]
        public void CacheFindsByKeyAndRowIdAndKeepsItsType()
        {
            // The records go in unsorted, and the cache orders them by KeyStr as A, B, C.
            var cache = new SQLCache(new IdKey[] { Rec(2, "B"), Rec(1, "C"), Rec(3, "A") }, typeof(TestRecord), true);
            Assert.Equal(new[] { "A", "B", "C" }, ((TestRecord[])cache.GetKeyStrRecords).Select(r => r._Key));
            Assert.Equal(1, cache.Get("C").RowId);
            Assert.Equal("B", cache.Get(2).KeyStr);

            cache.Add(Rec(4, "AB"));
            var changed = Rec(4, "Z");
            // The second argument is the old key, so the entry under AB moves to Z and the old key
            // no longer finds it.
            Assert.True(cache.Update(changed, "AB"));
            Assert.Null(cache.Get("AB"));
            Assert.NotSame(changed, cache.Get("Z"));   // the cached instance takes the values
            cache.Delete(Rec(2, "B"));
            Assert.Equal(new[] { "A", "C", "Z" }, cache.GetKeyStrRecords.Select(r => r.KeyStr));
            // Row 9 was never added, so there is nothing to update.
            Assert.False(cache.Update(Rec(9, "Q")));
        }
    }
}
