using System.Linq;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace Xrecord_Functions.Tests
{
    public class Xrecord_HandlerTests
    {
        private readonly ObjectId first, second;

        public Xrecord_HandlerTests()
        {
            Document doc = new Document();
            Application.DocumentManager.MdiActiveDocument = doc;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                first = AddEntity(tr);
                second = AddEntity(tr);
                tr.Commit();
            }
        }

        private static ObjectId AddEntity(Transaction tr)
        {
            Entity ent = new Entity();
            tr.AddNewlyCreatedDBObject(ent, true);
            return ent.ObjectId;
        }

        private static ResultBuffer Chunks(params string[] texts)
        {
            return new ResultBuffer(texts.Select(t => new TypedValue((int)DxfCode.BinaryChunk, Encoding.UTF8.GetBytes(t))).ToArray());
        }

        [Fact]
        public void SetXrecordCreatesTheKeyThenReplacesItsData()
        {
            Xrecord_Handler.SetXrecord(first, "colour", Chunks("red"));
            Assert.Equal("red", Xrecord_Handler.GetXrecordAsString(first, "colour"));
            Xrecord_Handler.SetXrecord(first, "colour", Chunks("blue"));
            Assert.Equal("blue", Xrecord_Handler.GetXrecordAsString(first, "colour"));
        }

        [Fact]
        public void GetKeysForXrecordListsTheKeysAndNullForANullId()
        {
            Assert.Null(Xrecord_Handler.GetKeysForXrecord(ObjectId.Null));
            Assert.Empty(Xrecord_Handler.GetKeysForXrecord(first));
            Xrecord_Handler.SetXrecord(first, "colour", Chunks("red"));
            Xrecord_Handler.SetXrecord(first, "size", Chunks("2"));
            Assert.Equal(new[] { "colour", "size" }, Xrecord_Handler.GetKeysForXrecord(first));
        }

        [Fact]
        public void GetXrecordAsStringJoinsUtf8ChunksAndNullForAMissingKey()
        {
            Assert.Null(Xrecord_Handler.GetXrecordAsString(first, "colour"));
            Xrecord_Handler.SetXrecord(first, "colour", Chunks("grün", "lich"));
            Assert.Equal(2, Xrecord_Handler.GetXrecord(first, "colour").AsArray().Length);
            Assert.Equal("grünlich", Xrecord_Handler.GetXrecordAsString(first, "colour"));
            Assert.Null(Xrecord_Handler.GetXrecordAsString(first, "size"));
        }

        [Fact]
        public void CopyXrecordCopiesAKeyAndNothingForANullId()
        {
            Xrecord_Handler.SetXrecord(first, "colour", Chunks("red"));
            Xrecord_Handler.CopyXrecord(ObjectId.Null, second, "colour");
            Xrecord_Handler.CopyXrecord(first, ObjectId.Null, "colour");
            Assert.Empty(Xrecord_Handler.GetKeysForXrecord(second));
            Xrecord_Handler.CopyXrecord(first, second, "colour");
            Assert.Equal("red", Xrecord_Handler.GetXrecordAsString(second, "colour"));
        }
    }
}
