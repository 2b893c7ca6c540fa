/*
 * Registers an AutoCAD command named Hello that writes a greeting to the active document's command
 * line.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Xrecord_Functions
{
    public class Commands
    {

        [CommandMethod("Hello")]
        public void cmdHello()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ed.WriteMessage("Hello, World!");
        }


    }
}
