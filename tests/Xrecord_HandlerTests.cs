/*
 * xUnit tests for Xrecord_Handler and the Hello command. The constructor runs before each test and
 * builds a fresh drawing with two registered entities, so every test starts with no keys on
 * either. The Chunks helper feeds UTF-8 binary chunks, and the tests check replacement, key
 * listing, chunk joining, copying and null ids.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Xunit;
using static Xrecord_Functions.Xrecord_Handler;

namespace Xrecord_Functions.Tests
{
    public class Xrecord_HandlerTests
    {
        private readonly ObjectId first, second;

        public Xrecord_HandlerTests()
        {
            Document doc = new Document();
            // The active document is static, so each test's constructor replaces the previous one.
            Application.DocumentManager.MdiActiveDocument = doc;
            Entity a = new Entity(), b = new Entity();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                tr.AddNewlyCreatedDBObject(a, true);
                tr.AddNewlyCreatedDBObject(b, true);
                tr.Commit();
            }
            first = a.ObjectId;
            second = b.ObjectId;
        }

        /// <summary>
        /// Each string becomes one BinaryChunk of its UTF-8 bytes, so passing several strings tests
        /// joining across chunks.
        /// </summary>
        private static ResultBuffer Chunks(params string[] texts)
        {
            return new ResultBuffer(texts.Select(t => new TypedValue((int)DxfCode.BinaryChunk, Encoding.UTF8.GetBytes(t))).ToArray());
        }

        [Fact]
        public void HelloRunsByItsCommandName()
        {
            // Single throws unless exactly one method carries the global name Hello.
            MethodInfo hello = typeof(Commands).GetMethods().Single(m => m.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName == "Hello");
            StringWriter output = new StringWriter();
            // Redirects the console for the whole process so Hello's output can be read; Trim
            // drops the line ending.
            Console.SetOut(output);
            hello.Invoke(new Commands(), null);
            Assert.Equal("Hello, World!", output.ToString().Trim());
        }

        [Fact]
        public void SetXrecordCreatesTheKeyThenReplacesItsData()
        {
            SetXrecord(first, "colour", Chunks("red"));
            Assert.Equal("red", GetXrecordAsString(first, "colour"));
            SetXrecord(first, "colour", Chunks("blue"));
            Assert.Equal("blue", GetXrecordAsString(first, "colour"));
        }

        [Fact]
        public void GetKeysForXrecordListsTheKeysAndNullForANullId()
        {
            // The null id gives null, while a registered entity with no keys gives an empty
            // sequence.
            Assert.Null(GetKeysForXrecord(ObjectId.Null));
            Assert.Empty(GetKeysForXrecord(first));
            SetXrecord(first, "colour", Chunks("red"));
            SetXrecord(first, "size", Chunks("2"));
            Assert.Equal(new[] { "colour", "size" }, GetKeysForXrecord(first));
        }

        [Fact]
        public void GetXrecordAsStringJoinsUtf8ChunksAndNullForAMissingKey()
        {
            Assert.Null(GetXrecordAsString(first, "colour"));
            // ü takes two UTF-8 bytes, so the chunks hold 5 and 4 bytes and decode back to
            // grünlich.
            SetXrecord(first, "colour", Chunks("grün", "lich"));
            Assert.Equal("grünlich", GetXrecordAsString(first, "colour"));
            Assert.Null(GetXrecordAsString(first, "size"));
        }

        [Fact]
        public void CopyXrecordCopiesAKeyAndNothingForANullId()
        {
            SetXrecord(first, "colour", Chunks("red"));
            // Neither call with a null id adds a key to second, as the next assertion shows.
            CopyXrecord(ObjectId.Null, second, "colour");
            CopyXrecord(first, ObjectId.Null, "colour");
            Assert.Empty(GetKeysForXrecord(second));
            CopyXrecord(first, second, "colour");
            Assert.Equal("red", GetXrecordAsString(second, "colour"));
        }
    }
}
