using System;
using System.IO;
using LorveLia.IO;

namespace LorveLia
{
    public sealed partial class DxfDocument
    {
        /// <summary>
        /// Writes the drawing as a DXF file of DrawingVariables.AcadVer (AutoCad2000 and later; older versions are written
        /// as AutoCad2000), text or binary. Objects without a handle get one first. False when the file can't be written.
        /// Raises the control's StartWrite, WriteStatus and EndWrite events.
        /// </summary>
        public bool Save(string file, bool isBinary)
        {
            if (string.IsNullOrWhiteSpace(file)) return false;
            LorveLiaControl control = LorveLiaControl.myDXF;
            control?.OnStartWrite(new StartWriteEventArgs());
            try
            {
                DxfWriter writer = new DxfWriter(this);
                byte[] data;
                using (MemoryStream ms = new MemoryStream())
                {
                    writer.Write(ms, isBinary);
                    data = ms.ToArray();
                }
                control?.OnWrite(new WriteStatusEventArgs(50));
                // the file is replaced only once the whole drawing has been written
                File.WriteAllBytes(file, data);
                if (writer.NextHandle > NumHandles) NumHandles = writer.NextHandle;
                DrawingVariables.HandleSeed = NumHandles.ToString("X");
                IsBinary = isBinary;
                if (string.IsNullOrEmpty(Name)) Name = Path.GetFileNameWithoutExtension(file);
            }
            catch (Exception)
            {
                control?.OnEndWrite(new EndWriteEventArgs(false));
                return false;
            }
            control?.OnWrite(new WriteStatusEventArgs(100));
            control?.OnEndWrite(new EndWriteEventArgs(true));
            return true;
        }
    }
}
