/*
 * FileVersionTextbox shows chosen file versions as a run of names in a rich text box, each
 * followed by a separator, and records the text range each name covers. Typed characters are
 * dropped. Delete and Backspace widen the selection to whole names, remove their entries and shift
 * later ranges, while arrow keys and mouse clicks keep the caret from resting inside a name.
 * Filter pairs a display name with a case-insensitive regular expression, and optionally an
 * extension, for matching file names.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Security.Principal;
using Connectivity.Explorer.Framework;

namespace Connectivity.Explorer.Document
{
	public class FileVersionTextbox : RichTextBox
	{
		/// <summary>
		/// One SelectionInfo per added version, in text order; each range covers the name only, not
		/// the separator after it.
		/// </summary>
		private ArrayList m_selections = new ArrayList();

		/// <summary>
		/// Start is inclusive and end exclusive: a name "ab" appended when the text is 10 long
		/// spans 10 to 12.
		/// </summary>
		class SelectionInfo
		{
			public Connectivity.Services.Document.FileVersion m_version;
			public int m_positionStart;
			public int m_positionEnd;
			
			public SelectionInfo(Connectivity.Services.Document.FileVersion version, int start, int end)
			{
				m_version = version;
				m_positionStart = start;
				m_positionEnd = end;
			}
		}

		public FileVersionTextbox()
		{
		}
        
		private bool m_singleSelection;
        public bool SingleSelection
        {
            get { return m_singleSelection; }
            set 
            { 
                // The mode can change only while no entries exist.
                if (m_selections.Count != 0) return;
                m_singleSelection = value;
            }
        }

		public void ClearSelection()
		{
			m_selections.Clear();
			this.Text = "";
		}

		public void AddSelection(Connectivity.Services.Document.FileVersion selection)
		{
            // In single mode each add replaces the previous entry and text.
            if (m_singleSelection)
            {
                m_selections.Clear();
                this.Text = "";
            }
            
			m_selections.Add(new SelectionInfo(selection, this.TextLength, this.TextLength + selection.Name.Length));

			AppendText(selection.Name + Utilities.ResourceUtil.GetString("attachFilesSeparator"));
		}

		public Connectivity.Services.Document.FileVersion[] GetSelections()
		{
			Connectivity.Services.Document.FileVersion[] arr = new Connectivity.Services.Document.FileVersion[m_selections.Count];
			for( int i = 0; i < m_selections.Count; i++)
			{
				arr[i] = ((SelectionInfo)m_selections[i]).m_version;
			}
			return arr;
		}

		public ArrayList GetSelectionsAsArrayList()
		{
			ArrayList arr = new ArrayList(m_selections.Count);
			foreach(SelectionInfo sel in m_selections)
			{
				arr.Add(sel.m_version);
			}
			return arr;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);

			if ((e.KeyCode == Keys.Delete) ||
				(e.KeyCode == Keys.Back))
			{
				// With no selection, one character beside the caret is selected so the same
				// whole-name widening applies; when no such character qualifies the key is
				// swallowed.
				if (this.SelectionLength == 0)
				{
					if ((e.KeyCode == Keys.Delete) && (SelectionStart < Text.Length - 1))
					{
						SelectionLength = 1;
					}
					else if ((e.KeyCode == Keys.Back) && (SelectionStart > 0))
					{
						SelectionStart--;
						SelectionLength = 1;
					}
					else
					{
						e.Handled = true;
						return;
					}
				}

				// Entries are updated from the widened selection first, then the native control
				// deletes that same selection.
				OnDelete();
				BaseKeydown(e.KeyCode);
				e.Handled = true;
				return;
			}
			else if ((e.KeyCode == Keys.Left) ||
				(e.KeyCode == Keys.Right))
			{
				// Moves the caret one step at a time until it is no longer strictly inside a name,
				// so arrows jump over names; when the position did not move, the selection's end
				// is tested instead.
				int start;
				do
				{
					int oldPosition = this.SelectionStart;
					BaseKeydown(e.KeyCode);
					int newPosition = this.SelectionStart;
					if (oldPosition != newPosition)
					{
						start = this.SelectionStart;
					}
					else
					{
						start = this.SelectionStart + this.SelectionLength;
					}
				} while (FindSelection(start) != null);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Sends WM_KEYDOWN straight to the default window procedure, so the native control acts on
		/// the key without re-entering OnKeyDown.
		/// </summary>
		private void BaseKeydown(Keys keycode)
		{
			int WM_KEYDOWN = 0x0100;
			Message msg = new Message();
			msg.HWnd = this.Handle;
			msg.Msg = WM_KEYDOWN;
			msg.WParam = new System.IntPtr((long)(int)keycode);
			DefWndProc(ref msg);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress (e);
			// Marked handled on every key press, so typed characters never reach the text.
			e.Handled = true;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			// A mouse selection that starts or ends inside a name is widened to cover the whole
			// name.
			NormalizeSelection();
		}

		private void OnDelete()
		{
			NormalizeSelection();

			int start = this.SelectionStart;
			int end = this.SelectionStart + this.SelectionLength;

			// Iterates a copy because entries are removed; entries fully inside the range go and
			// entries after it move left by its length, so deleting 0 to 5 moves an entry at 7 to
			// 9 to 2 to 4.
			foreach(SelectionInfo sel in (ArrayList)m_selections.Clone())
			{
				if ((start <= sel.m_positionStart) &&
					(end >= sel.m_positionEnd))
				{
					m_selections.Remove(sel);
				}
				else if (end <= sel.m_positionStart)
				{
					sel.m_positionStart -= (end - start);
					sel.m_positionEnd -= (end - start);
				}
			}
		}

		/// <summary>
		/// Example: a name at 0 to 3 with the caret at 2 and nothing selected; start 2 is inside,
		/// so the selection becomes 0 with length 2, then end 2 is inside too, adding 1 for 0 to 3.
		/// </summary>
		private void NormalizeSelection()
		{
			int start = this.SelectionStart;
			int end = this.SelectionStart + this.SelectionLength;

			SelectionInfo selStart = FindSelection(start);
			SelectionInfo selEnd = FindSelection(end);

			if (selStart != null)
			{
				this.SelectionStart = selStart.m_positionStart;
				this.SelectionLength += (start - selStart.m_positionStart);
			}

			if (selEnd != null)
			{
				this.SelectionLength += selEnd.m_positionEnd - end;
			}

		}

		/// <summary>
		/// Positions on a range's edge are not inside it, so a caret just before or after a name is
		/// left alone.
		/// </summary>
		private SelectionInfo FindSelection(int position)
		{
			for (int i = 0; i < m_selections.Count; i++)
			{
				SelectionInfo sel = (SelectionInfo)m_selections[i];
				if ((position > sel.m_positionStart) &&
					(position < sel.m_positionEnd))
				{
					return sel;
				}
			}
			return null;
		}
	}

	public class Filter
	{
		private string m_filterName;
		private System.Text.RegularExpressions.Regex m_filterExpr;

		public Filter(string name, string expr)
		{
			m_filterName = name;
			// An invalid expression makes the Regex constructor throw here.
			m_filterExpr = new System.Text.RegularExpressions.Regex( expr, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// A filter that also names the extension (e.g. ".ipj") added to a typed file name that
		/// does not match it.
		/// </summary>
		public Filter(string name, string expr, string extension) : this(name, expr)
		{
			m_extension = extension;
		}

		private string m_extension;

		public string Name
		{
			get { return m_filterName; }
		}

		/// <summary>
		/// The regular expression the file names are matched with.
		/// </summary>
		public string Expression
		{
			get { return m_filterExpr.ToString(); }
		}

		/// <summary>
		/// The extension given with the filter, with its dot; null when none was given.
		/// </summary>
		public string Extention
		{
			get { return m_extension; }
		}

		public override string ToString()
		{
			return m_filterName;
		}
		
		/// <summary>
		/// IsMatch finds the pattern anywhere in the name unless the expression anchors itself.
		/// </summary>
		public bool Matches(string name)
		{
			return m_filterExpr.IsMatch(name);
		}
	}
}
