/*
 * Draws an on-screen debug editor for the data tables held by DataManager, using Unity's
 * immediate-mode GUI, which rebuilds everything on each OnGUI call. OnGUI lays out one button per
 * table to pick the table to inspect and four type buttons to pick the kind of variable. It then
 * hands off to one of the Show methods, which list that table's variables four per row and write
 * edited values straight back. The chosen table and type are static, so they are shared by all
 * instances and survive disable and enable.
 */
using UnityEngine;
using System.Collections.Generic;
using IXTADOR.Core;
using IXTADOR.Core.Data;

namespace IXTADOR.Lanrirex.Tools
{
	public class DebugOptions : MonoBehaviour
	{
		static private string debugMode = "BOOLS";
		public GUISkin guiSkin;
		private int dataTableIndex;
		static private DataTable selectedDataTable;

		private float factor;

		void Start()
		{
		}

		void OnEnable()
		{
		}

		void Update()
		{
		}

		void OnGUI()
		{
			if(guiSkin != null)
			{
				GUI.skin = guiSkin;
			}
			// Scales the layout against a 640-pixel-wide screen; at a width of 1280 the factor is
			// 2, so table buttons are 160 by 48 and start at (192, 96). Spacing stays at 4
			// unscaled pixels.
			factor = Screen.width / 640f;
			// Show Data table options
			int xPos = (int)(96 * factor);
			int yPos = (int)(48 * factor);
			int width = (int)(80 * factor);
			int height = (int)(24 * factor);
			int xSpacing = 4;
			int ySpacing = 4;

			int gridNum = 6;
			int initYPos = yPos;
			for(int i = 0; i < DataManager.Instance.dataTables.Length; i++)
			{
				DataTable tab = DataManager.Instance.dataTables[i];

				// Six table buttons per row; the table at index 7 lands in row 1, column 1.
				int row = i/gridNum;
				int col = i%gridNum;
				int xPosGrid = xPos + (width + xSpacing)*col;
				int yPosGrid = yPos + (height + ySpacing)*row;

				if(GUI.Button(new Rect(xPosGrid, yPosGrid, width, height), tab.id))
				{
					selectedDataTable = tab;
				}

				// Ends as the top of the last row of table buttons, so the type buttons go one row
				// below it. With no tables it keeps the starting yPos.
				initYPos = yPosGrid;
			}

			yPos = initYPos + height + ySpacing;
			if(GUI.Button(new Rect(xPos + (width + xSpacing)*0, yPos, width, height), "BOOLS"))
			{
				debugMode = "BOOLS";
			}

			if(GUI.Button(new Rect(xPos + (width + xSpacing)*1, yPos, width, height), "INTS"))
			{
				debugMode = "INTS";
			}

			if(GUI.Button(new Rect(xPos + (width + xSpacing)*2, yPos, width, height), "FLOATS"))
			{
				debugMode = "FLOATS";
			}

			if(GUI.Button(new Rect(xPos + (width + xSpacing)*3, yPos, width, height), "STRINGS"))
			{
				debugMode = "STRINGS";
			}

			//========== MODIFICATION ==========
			xPos = 16;
			// The editing area starts at an unscaled x of 16, below the type buttons, with double
			// spacing.
			yPos += height + ySpacing*2;
			
			if(selectedDataTable != null)
			{
				switch(debugMode)
				{
					// A mode not matched below draws nothing.
					default:
						break;
					
					// Ability to turn On/Off Bools
					case "BOOLS":
						ShowBools(xPos, yPos, (int)(128*factor), height, xSpacing, ySpacing);
						break;
					
					// Ability to edit ints
					case "INTS":
						// Ints, floats and strings get taller cells so a name label and a text
						// field fit in one cell.
						ShowInts(xPos, yPos, (int)(140*factor), (int)(36*factor), xSpacing, ySpacing);
						break;
					
					// Ability to edit floats
					case "FLOATS":
						ShowFloats(xPos, yPos, (int)(140*factor), (int)(36*factor), xSpacing, ySpacing);
						break;
					
					// Ability to edit strings
					case "STRINGS":
						ShowStrings(xPos, yPos, (int)(140*factor), (int)(36*factor), xSpacing, ySpacing);
						break;
				}
			}
		}

		// Show All Bools on the Screen
		private void ShowBools(int xPos, int yPos, int width, int height, int xSpacing, int ySpacing)
		{

			int increment = 0;
			int gridNum = 4;

			Dictionary<string, DataVar<bool>> dataArray = selectedDataTable.GetBools();
			foreach(DataVar<bool> d in dataArray.Values)
			{
				if(d == null)
					continue;
				
				int row = increment/gridNum;
				int col = increment%gridNum;
				int xPosGrid = xPos + (width + xSpacing)*col;
				int yPosGrid = yPos + (height + ySpacing)*row;
				
				Rect togglePosition = new Rect(xPosGrid, yPosGrid, width, height);
				
				// GUI.Toggle returns this frame's state, so the variable is written only when the
				// user clicks.
				bool isTrue = GUI.Toggle(togglePosition, d.Value, d.name);
				if(d.Value != isTrue)
				{
					d.Value = isTrue;
				}
				
				increment++;
			}
		}

		// Show all ints on the screen
		private void ShowInts(int xPos, int yPos, int width, int height, int xSpacing, int ySpacing)
		{

			int increment = 0;
			int gridNum = 4;

			Dictionary<string, DataVar<int>> dataArray = selectedDataTable.GetInts();
			foreach(DataVar<int> d in dataArray.Values)
			{
				if(d == null)
					continue;

				int row = increment/gridNum;
				int col = increment%gridNum;
				int xPosGrid = xPos + (width + xSpacing)*col;
				int yPosGrid = yPos + (height + ySpacing)*row;

				GUI.Label(new Rect(xPosGrid, yPosGrid, width, height), d.name);
				string varValue = d.Value.ToString();
				// The field sits in the lower part of the cell. At factor 1 a 36-pixel cell puts
				// it 16 pixels down and makes it 20 pixels tall, under the label.
				varValue = GUI.TextField(new Rect(xPosGrid, yPosGrid + height-(int)(20*factor), width, height-(int)(16*factor)), varValue);
				// An empty field is skipped, so clearing the box leaves the value as it was. The
				// next frame redraws the old value.
				if(!string.IsNullOrEmpty(varValue))
				{
					// Check if new string is actual value
					int varInt = d.Value;
					// Text that does not parse, such as a lone "-", falls back to the current
					// value, so Set is called with it unchanged.
					if(!int.TryParse(varValue, out varInt))
						varInt = d.Value;

					// then change int
					d.Set(varInt);

				}

				increment++;
			}
		}

		// Show all floats on the screen
		private void ShowFloats(int xPos, int yPos, int width, int height, int xSpacing, int ySpacing)
		{

			int increment = 0;
			int gridNum = 4;
			
			Dictionary<string, DataVar<float>> dataArray = selectedDataTable.GetFloats();
			foreach(DataVar<float> d in dataArray.Values)
			{
				if(d == null)
					continue;

				int row = increment/gridNum;
				int col = increment%gridNum;
				int xPosGrid = xPos + (width + xSpacing)*col;
				int yPosGrid = yPos + (height + ySpacing)*row;

				GUI.Label(new Rect(xPosGrid, yPosGrid, width, height), d.name);
				string varValue = d.Value.ToString();
				varValue = GUI.TextField(new Rect(xPosGrid, yPosGrid + height-(int)(20*factor), width, height-(int)(16*factor)), varValue);
				if(!string.IsNullOrEmpty(varValue))
				{
					// Check if new string is actual value
					float varFloat = d.Value;
					// float.TryParse without a format provider reads the text using the current
					// culture's number format.
					if(!float.TryParse(varValue, out varFloat))
						varFloat = d.Value;
					
					// then change float
					d.Set(varFloat);
					
				}
				increment++;
			}
		}

		// Show all strings on the screen
		private void ShowStrings(int xPos, int yPos, int width, int height, int xSpacing, int ySpacing)
		{

			int increment = 0;
			int gridNum = 4;
			
			Dictionary<string, DataVar<string>> dataArray = selectedDataTable.GetStrings();
			foreach(DataVar<string> d in dataArray.Values)
			{
				if(d == null)
					continue;

				int row = increment/gridNum;
				int col = increment%gridNum;
				int xPosGrid = xPos + (width + xSpacing)*col;
				int yPosGrid = yPos + (height + ySpacing)*row;

				GUI.Label(new Rect(xPosGrid, yPosGrid, width, height), d.name);
				string varValue = d.Value.ToString();
				varValue = GUI.TextField(new Rect(xPosGrid, yPosGrid + height-(int)(20*factor), width, height-(int)(16*factor)), varValue);
				// Strings are assigned back every frame, with no check, and empty text is
				// accepted.
				d.Value = varValue;
				increment++;
			}
		}

		public void ACTION01_Reset()
		{

		}

		static Dictionary<string, int> kl;
	} // class
}
