/*
 * Stores, reads, lists and copies ResultBuffer data kept as Xrecords under named keys in an
 * entity's extension dictionary. SetXrecord creates the dictionary on first use and either adds a
 * new Xrecord or overwrites an existing one's data. GetXrecordAsString and CopyXrecord are built
 * on GetXrecord. Each method runs in its own transaction and commits it, even when nothing was
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;

namespace Xrecord_Functions
{
    public class Xrecord_Handler
    {
        public static void SetXrecord
        (ObjectId id,               // The objectId of the entity
           string key,                 // the data key we will add/update in the XRecord Dictionary
           ResultBuffer resbuf)        // The object to store. VERY FLEXIBLE since it involes a ResultBuffer!
        {
            // Works on the active document's database rather than id.Database, so the id must
            // belong to the drawing currently open in the editor.
            Document curDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = curDoc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Entity ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
                // An id that is not an entity writes nothing, but the transaction is still
                // committed.
                if (ent != null)
                {
                    if (ent.ExtensionDictionary == ObjectId.Null)
                    {
                        // Creating the extension dictionary needs write access; the entity goes
                        // back to read mode afterwards.
                        ent.UpgradeOpen();
                        ent.CreateExtensionDictionary();
                        ent.DowngradeOpen();
                    }
                    DBDictionary dbExt = (DBDictionary)tr.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                    Xrecord xrec = new Xrecord();
                    xrec.Data = resbuf;
                    if (!dbExt.Contains(key))
                    {
                        // SetAt needs the dictionary open for write, and the new Xrecord is added
                        // to the transaction after SetAt so the database owns it.
                        dbExt.UpgradeOpen();
                        dbExt.SetAt(key, xrec);
                        tr.AddNewlyCreatedDBObject(xrec, true); // record the xrecord to DB
                    }
                    else
                    {
                        // For an existing key, the stored Xrecord is opened for write and only its
                        // data is replaced, so the same object is kept.
                        Xrecord xrecTemp = (Xrecord)tr.GetObject(dbExt.GetAt(key), OpenMode.ForWrite);
                        xrecTemp.Data = resbuf;
                    }

                }
                tr.Commit();
            }
        }
        public static List<string> GetKeysForXrecord(ObjectId id)
        {
            List<string> names = new List<string>();
            // Returns null for a null id or an id with no database, but an empty list when the
            // object is not an entity or has no extension dictionary.
            if (id == ObjectId.Null) return null;
            Database db = id.Database;
            if (db == null) return null;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Entity ent = tr.GetObject(id, OpenMode.ForRead, false) as Entity;
                if (ent != null && ent.ExtensionDictionary != ObjectId.Null)
                {
                    DBDictionary dbExt = (DBDictionary)tr.GetObject(ent.ExtensionDictionary, OpenMode.ForRead, false);
                    foreach (DBDictionaryEntry item in dbExt)
                    {
                        // Collects every key in the extension dictionary, whatever kind of object
                        // it maps to.
                        names.Add(item.Key);
                    }
                }
                tr.Commit();
            }
            return names;
        }

        public static string GetXrecordAsString(ObjectId id, string key)
        {
            ResultBuffer resbuf = GetXrecord(id, key);
            if (resbuf == null) return null;
            TypedValue[] typedValue = resbuf.AsArray();
            string outString = "";
            // Expects every value in the buffer to be a byte array; the UTF-8 text of each is
            // appended in buffer order.
            foreach (TypedValue t in typedValue)
            {
                byte[] bytes = (byte[])t.Value;
                outString += Encoding.UTF8.GetString(bytes);
            }
            return outString;
        }
        public static ResultBuffer GetXrecord(
         ObjectId id,                // The objectId of the entity holding the data
         string key)                 // the data key to read from the XRecord Dictionary 
        {
            ResultBuffer retBuffer = null;
            using (Transaction tr = id.Database.TransactionManager.StartTransaction())
            {
                Entity ent = tr.GetObject(id, OpenMode.ForRead, false) as Entity;
                if (ent != null && ent.ExtensionDictionary != ObjectId.Null)
                {
                    DBDictionary dbExt = (DBDictionary)tr.GetObject(ent.ExtensionDictionary, OpenMode.ForRead, false);
                    // A missing dictionary or key leaves retBuffer null, which callers use to tell
                    // that nothing is stored.
                    if (dbExt != null && dbExt.Contains(key))
                    {
                        Xrecord xrec = (Xrecord)tr.GetObject(dbExt.GetAt(key), OpenMode.ForRead, false);
                        retBuffer = xrec.Data;
                    }
                }
                tr.Commit();
            }
            return retBuffer;
        }
        public static void CopyXrecord
        (
           ObjectId fromId,            // From id
            ObjectId toId,              // To id
            string key)                 // the data key to copy
        {
            if (fromId == ObjectId.Null || toId == ObjectId.Null) return;
            ResultBuffer sourceBuffer = GetXrecord(fromId, key);
            try
            {
                // Nothing is copied when the source has no data under key; any exception from the
                // write is caught and ignored.
                if (sourceBuffer != null)
                {
                    SetXrecord(toId, key, sourceBuffer);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
