// Plays AutoCAD's part: opens a drawing, loads the plug-in's commands by name and runs each argument.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Xrecord_Functions;

// Each argument is a command name to run, a key=text pair to store on the first entity and copy to
// the second, or a key to read back from the second entity, so every stored value reaches the
// reader only through the copy.
Document doc = new Document();
Application.DocumentManager.MdiActiveDocument = doc;
Entity first = new Entity(), second = new Entity();
using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
{
    tr.AddNewlyCreatedDBObject(first, true);
    tr.AddNewlyCreatedDBObject(second, true);
    tr.Commit();
}
// Two global names that differ only in case, or are the same, make ToDictionary throw before any
// argument runs.
Dictionary<string, MethodInfo> commands = typeof(Commands).Assembly.GetTypes().SelectMany(t => t.GetMethods())
    .SelectMany(m => m.GetCustomAttributes<CommandMethodAttribute>().Select(a => (a.GlobalName, m)))
    .ToDictionary(c => c.GlobalName, c => c.m, StringComparer.OrdinalIgnoreCase);
foreach (string arg in args)
{
    int eq = arg.IndexOf('=');
    // Command names are checked first, so a command name wins even if it contains '='; eq > 0
    // sends an argument such as '=x' to the read branch.
    if (commands.TryGetValue(arg, out MethodInfo command))
    {
        command.Invoke(Activator.CreateInstance(command.DeclaringType), null);
    }
    else if (eq > 0)
    {
        // Chunks of at most 42 characters stay within 127 UTF-8 bytes; a surrogate pair is not split.
        string key = arg.Substring(0, eq), text = arg.Substring(eq + 1);
        List<TypedValue> chunks = new List<TypedValue>();
        // Example: 43 characters with a high surrogate at index 41 give n = 41, so the pair starts
        // the second chunk; empty text stores no chunks.
        for (int i = 0, n; i < text.Length; i += n)
        {
            n = Math.Min(42, text.Length - i);
            if (char.IsHighSurrogate(text[i + n - 1]) && i + n < text.Length) n--;
            chunks.Add(new TypedValue((int)DxfCode.BinaryChunk, Encoding.UTF8.GetBytes(text.Substring(i, n))));
        }
        Xrecord_Handler.SetXrecord(first.ObjectId, key, new ResultBuffer(chunks.ToArray()));
        Xrecord_Handler.CopyXrecord(first.ObjectId, second.ObjectId, key);
        Console.WriteLine($"{key} stored");
    }
    else
    {
        string text = Xrecord_Handler.GetXrecordAsString(second.ObjectId, arg) ?? "(none)";
        Console.WriteLine($"{arg}: {text}, keys: [{string.Join(", ", Xrecord_Handler.GetKeysForXrecord(second.ObjectId))}]");
    }
}
