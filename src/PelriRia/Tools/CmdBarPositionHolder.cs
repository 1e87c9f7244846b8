/*
 * Saves a command bar's left, top, docking position, row index and visibility as XML in
 * CmdBarPosition.xml under an application data folder, and restores them onto a bar later. Save
 * copies the live bar into a new instance and serializes it. Load deserializes the file and copies
 * the fields back in the same order. Both return at once for a null bar and swallow every
 * exception.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Office = Microsoft.Office.Core;

namespace PelriRia.Tools
{
	/// <summary>
	/// Holder for store position of registered command bar
	/// </summary>
	[Serializable]
    public class CmdBarPositionHolder
	{
		public int left;
		public int top;
		public Office.MsoBarPosition position;
		public int rowIndex;
		public bool visible;
		
		public static void Save(Office.CommandBar commandBar, string app_data_path)
		{
    		try
    		{
                if (null == commandBar)
                    return;

                CmdBarPositionHolder cbph = new CmdBarPositionHolder();
                
                cbph.left     = commandBar.Left;
                cbph.top      = commandBar.Top;
                cbph.position = commandBar.Position;
                cbph.rowIndex = commandBar.RowIndex;
                cbph.visible  = commandBar.Visible;

                XmlSerializer ser = new XmlSerializer(typeof(CmdBarPositionHolder));
                // The folder is created first so that the first save can write, and
                // FileMode.Create overwrites any earlier file.
                Directory.CreateDirectory(app_data_path);
                using (FileStream stream = new FileStream(app_data_path + @"\CmdBarPosition.xml", FileMode.Create))
                {
                    ser.Serialize(stream, cbph);
                }
    		}
    		catch
    		{}
		}

		public static void Load(Office.CommandBar commandBar, string app_data_path)
		{
			try
			{
                if(null == commandBar)
					return;

                CmdBarPositionHolder cbph = null;
                // This inner catch covers a missing or unreadable file, or a bar refusing a
                // restored value, and falls back to showing the bar so it does not stay hidden.
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(CmdBarPositionHolder));
                    using (FileStream stream = new FileStream(app_data_path + @"\CmdBarPosition.xml", FileMode.Open))
                    {
                        cbph = (CmdBarPositionHolder)ser.Deserialize(stream);
                    }
                    if (null != cbph)
                    {
                        commandBar.Left     = cbph.left;
                        commandBar.Top      = cbph.top;
                        commandBar.Position = cbph.position;
                        commandBar.RowIndex = cbph.rowIndex;
                        commandBar.Visible  = cbph.visible;
                    }
                }
                catch
                {
                    commandBar.Visible = true;
                }
			}
			catch
			{}
		}
	}
}
