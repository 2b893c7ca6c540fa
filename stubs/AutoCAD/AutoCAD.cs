// Stands in for AutoCAD's .NET API, since AutoCAD can't run here: a plain in-memory drawing
// with only the members that the plug-in and the example call.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }

    public enum DxfCode { BinaryChunk = 310 }

    public readonly record struct ObjectId
    {
        internal DBObject Object { get; init; }
        public static readonly ObjectId Null;
        public Database Database => Object?.Database;
    }

    public class Database
    {
        public TransactionManager TransactionManager => new TransactionManager(this);
    }

    public class TransactionManager(Database database)
    {
        public Transaction StartTransaction() => new Transaction(database);
    }

    public class Transaction(Database database) : IDisposable
    {
        /// <summary>
        /// Mode and openErased are ignored in this stub, so objects opened ForRead can be changed;
        /// AutoCAD rejects changes to objects not opened for write.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased = false) => id.Object;
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => obj.Database = database;
        /// <summary>
        /// Does nothing in this stub, and neither does Dispose, so nothing rolls back; AutoCAD
        /// aborts a transaction that is disposed before Commit.
        /// </summary>
        public void Commit() { }
        public void Dispose() { }
    }

    public class DBObject
    {
        public Database Database { get; internal set; }
        public ObjectId ObjectId => new ObjectId { Object = this };
        public ObjectId ExtensionDictionary { get; private set; }
        public void CreateExtensionDictionary() => ExtensionDictionary = new DBDictionary { Database = Database }.ObjectId;
        public void UpgradeOpen() { }
        public void DowngradeOpen() { }
    }

    public class Entity : DBObject { }

    public class DBDictionary : DBObject
    {
        private readonly Dictionary<string, DBObject> entries = new Dictionary<string, DBObject>();
        public bool Contains(string key) => entries.ContainsKey(key);
        public ObjectId GetAt(string key) => entries[key].ObjectId;
        public ObjectId SetAt(string key, DBObject value)
        {
            value.Database = Database;
            entries[key] = value;
            return value.ObjectId;
        }
        public IEnumerator<DBDictionaryEntry> GetEnumerator() => entries.Keys.Select(key => new DBDictionaryEntry(key)).GetEnumerator();
    }

    public readonly record struct DBDictionaryEntry(string Key);

    public class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }

    public class ResultBuffer(params TypedValue[] values)
    {
        public TypedValue[] AsArray() => values;
    }

    public readonly record struct TypedValue(int TypeCode, object Value);
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        public Database Database { get; } = new Database();
        public Editor Editor { get; } = new Editor();
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; set; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        /// <summary>
        /// Prints to the console in this stub, not to AutoCAD's command line.
        /// </summary>
        public void WriteMessage(string message) => Console.WriteLine(message);
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public class CommandMethodAttribute(string globalName) : Attribute
    {
        public string GlobalName => globalName;
    }
}
