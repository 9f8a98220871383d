using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace Primer.Windows.Controls.TreeView
{

	/// <summary>
	/// Keeps its own selection list and its own current node and cancels the base selection, so
	/// selected nodes are shown only through each node's BackColor and ForeColor.
	/// </summary>
	public class MultiSelectTreeview : System.Windows.Forms.TreeView
	{
		#region Members

		/// <summary>
		/// Results of the last FindTreeNode text. They are rebuilt only when the text changes, so
		/// changing caseSensitive alone reuses the old list.
		/// </summary>
		protected List<TreeNode> lastSeachTreeNodeList = new List<System.Windows.Forms.TreeNode>();
		protected string lastSearchNodeText = string.Empty;
		protected int lastSearchIndex;
		public const int NOIMAGE = -1;

		/// <summary>
		/// Every highlighted node. m_SelectedNode is the anchor for Shift ranges and arrow keys,
		/// and it is null when nothing is selected.
		/// </summary>
		private List<TreeNode> m_SelectedNodes;
		private TreeNode m_SelectedNode = null;

		#endregion

		#region Constructor

		public MultiSelectTreeview()
			: base()
		{
			this.m_SelectedNodes = new List<TreeNode>();
			base.SelectedNode = null;

			this.LineColor = SystemColors.GrayText;

			this.DrawMode = TreeViewDrawMode.OwnerDrawAll;
		}

		#endregion

		#region Properties

		public List<TreeNode> SelectedNodes
		{
			get
			{
				return this.m_SelectedNodes;
			}
			// Clears first, then selects each node in order, so the last node in the list becomes
			// SelectedNode. Null leaves nothing selected.
			set
			{
				this.ClearSelectedNodes();

				if (value != null)
				{
					foreach (TreeNode node in value)
					{
						this.ToggleNode(node, true);
					}
				}
			}
		}

		public new TreeNode SelectedNode
		{
			get
			{
				return this.m_SelectedNode;
			}
			// Clearing first means SelectNode sees no anchor, so the value is selected on its own
			// whatever modifier keys are held.
			set
			{
				this.ClearSelectedNodes();

				if (value != null)
				{
					this.SelectNode(value);
				}
			}
		}

		#endregion

		#region Overridden properties

		public new System.Windows.Forms.ImageList ImageList
		{
			get
			{
				return base.ImageList;
			}
			set
			{
				base.ImageList = value;
				if (this.ImageList != null)
				{
					// Images.Count is one past the last valid index, for example 4 for a list of
					// four images.
					this.ImageIndex = this.ImageList.Images.Count;
					this.SelectedImageIndex = this.ImageList.Images.Count;
				}
			}
		}

		#endregion

		#region Overridden methods

		/// <summary>
		/// Draws the node the default way, then adds a dotted connector across the image slot of
		/// nodes whose ImageIndex is NOIMAGE. Example: a 16x16 image and Bounds.Left 40 give x = 40
		/// - 3 - 8 = 29 and a connector from 21 to 37.
		/// </summary>
		protected override void OnDrawNode(System.Windows.Forms.DrawTreeNodeEventArgs e)
		{
			e.DrawDefault = true;
			base.OnDrawNode(e);

			if (this.ShowLines && ImageList != null && e.Node.ImageIndex == NOIMAGE)
			{
				int width = ImageList.ImageSize.Width;
				int height = ImageList.ImageSize.Height;

				int x = e.Node.Bounds.Left - 3 - width / 2;
				int y = (e.Node.Bounds.Top + e.Node.Bounds.Bottom) / 2;

				Rectangle bounds = new Rectangle(x, y, 0, 0);
				bounds.Inflate(width / 2, height / 2);

				using (Pen p = new Pen(LineColor, 1.0f))
				{
					p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
					// The dash offset is the indent's parity, 0 or 1.
					p.DashOffset = this.Indent % 2;

					// / and % bind left to right, so this adds 0 or 1. Example: ItemHeight 18 and
					// an image height of 16 give (2 / 2) % 2 = 1.
					int yc = y + (this.ItemHeight - bounds.Height) / 2 % 2;
					// A root node with root lines hidden starts its connector at x instead of the
					// slot's left edge.
					e.Graphics.DrawLine(p, (this.ShowRootLines || e.Node.Level > 0 ? bounds.Left : x - (int)p.DashOffset), yc, bounds.Right, yc);
					if (!this.CheckBoxes)
					{
						if (e.Node.IsExpanded)
						{
							int yCorrected = yc + (int)p.DashOffset;
							// The vertical stub runs down to the child rows only while the node is
							// expanded and checkboxes are off.
							e.Graphics.DrawLine(p, x, yCorrected, x, e.Node.Bounds.Bottom);
						}
					}
				}
			}
		}

		/// <summary>
		/// Repaints the node's bounds so the stub that OnDrawNode drew for the expanded state is
		/// redrawn.
		/// </summary>
		protected override void OnAfterCollapse(System.Windows.Forms.TreeViewEventArgs e)
		{
			base.OnAfterCollapse(e);
			if (!this.CheckBoxes && ImageList != null && e.Node.ImageIndex == NOIMAGE)
			{
				this.Invalidate(e.Node.Bounds);
			}
		}

		protected override void OnGotFocus(System.EventArgs e)
		{
			try
			{
				// Gives keyboard navigation an anchor on the first focus by selecting the top
				// visible node.
				if (this.m_SelectedNode == null && this.TopNode != null)
				{
					ToggleNode(this.TopNode, true);
				}

				base.OnGotFocus(e);
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
			}
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				// Avoid the Treeview selection mechanism completely.
				base.SelectedNode = null;

				TreeNode node = this.GetNodeAt(e.Location);
				if (node != null)
				{
					// Start selecting nodes
					int left = node.Bounds.X;
					// The hit zone runs from the node's left edge to 10 px past its right edge,
					// and both ends are exclusive.
					int right = node.Bounds.Right + 10; //some padding so it is easier to select the node by clicking
					if (e.Location.X > left)
					{
						if (e.Location.X < right)
						{
							//The user clicked next to or on the node.
							if (ModifierKeys != Keys.None || !this.m_SelectedNodes.Contains(node))
							{
								SelectNode(node);
							}
						}
					}
				}

				base.OnMouseDown(e);
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
			}
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				TreeNode node = this.GetNodeAt(e.Location);
				if (node != null)
				{
					// Only a plain click on an already selected node reduces the selection to that
					// node. With no modifiers, SelectNode falls through to SelectSingleNode.
					if (ModifierKeys == Keys.None)
					{
						if (this.m_SelectedNodes.Contains(node))
						{
							// Start selecting nodes
							int left = node.Bounds.X;
							int right = node.Bounds.Right + 10; //some padding so it is easier to select the node by clicking
							if (e.Location.X > left)
							{
								if (e.Location.X < right)
								{
									//The user clicked next to or on the node.
									SelectNode(node);
								}
							}
						}
					}
				}

				base.OnMouseUp(e);
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
			}
		}

		protected override void OnItemDrag(System.Windows.Forms.ItemDragEventArgs e)
		{
			try
			{
				TreeNode node = e.Item as TreeNode;
				// Dragging an unselected node first replaces the whole selection with that node.
				if (node != null && !this.m_SelectedNodes.Contains(node))
				{
					SelectSingleNode(node);
					ToggleNode(node, true);
				}

				base.OnItemDrag(e);
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
			}
		}

		protected override void OnBeforeSelect(System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			try
			{
				// Disable selection with clicks
				base.SelectedNode = null;
				// Every native selection is cancelled, so selection changes go only through
				// SelectNode and ToggleNode.
				e.Cancel = true;

				base.OnBeforeSelect(e);
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
			}
		}

		protected override void OnAfterSelect(System.Windows.Forms.TreeViewEventArgs e)
		{
			try
			{
				// SelectNode calls this directly to raise AfterSelect, so the base selection is
				// cleared again afterwards.
				base.OnAfterSelect(e);
				// Avoid the Treeview selection mechanism completly.
				base.SelectedNode = null;
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
			}
		}

		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// Shift pressed on its own is ignored, so the Shift range anchor stays unchanged.
			if (e.KeyCode == Keys.ShiftKey)
			{
				return;
			}

			// This is true only when Shift is the sole modifier.
			bool bShiftSelect = (Control.ModifierKeys == Keys.Shift);

			try
			{
				if (this.m_SelectedNode == null && this.TopNode != null)
				{
					//No selected node so we just toggle the first one (can be anywhere).
					ToggleNode(this.TopNode, true);
				}

				if (this.m_SelectedNode == null)
				{
					return;
				}

				//Mimic normal treeview operations

				if (e.KeyCode == Keys.Left)
				{
					//Collapse or select parent.

					if (this.m_SelectedNode.IsExpanded && this.m_SelectedNode.Nodes.Count > 0)
					{
						this.m_SelectedNode.Collapse();
					}
					else if (m_SelectedNode.Parent != null)
					{
						SelectSingleNode(this.m_SelectedNode.Parent);
					}
				}
				else if (e.KeyCode == Keys.Right)
				{
					//Expand or select first child.
					if (!this.m_SelectedNode.IsExpanded)
					{
						this.m_SelectedNode.Expand();
					}
					else
					{
						// When there is no first child, SelectSingleNode ignores the null.
						SelectSingleNode(this.m_SelectedNode.FirstNode);
					}
				}
				else if (e.KeyCode == Keys.Up)
				{
					//Select previous node in view.
					if (this.m_SelectedNode.PrevVisibleNode != null)
					{
						// SelectNode is used here and for Down, so Shift and Ctrl extend the
						// selection while plain arrows select a single node.
						this.SelectNode(this.m_SelectedNode.PrevVisibleNode);
					}
				}
				else if (e.KeyCode == Keys.Down)
				{
					//Select next node in view.
					if (this.m_SelectedNode.NextVisibleNode != null)
					{
						this.SelectNode(this.m_SelectedNode.NextVisibleNode);
					}
				}
				else if (e.KeyCode == Keys.Home)
				{
					//Select first node in view.
					if (bShiftSelect)
					{
						// Shift+Home extends the selection to the first sibling, or to the first
						// root node when the current node is at root level.
						if (this.m_SelectedNode.Parent == null)
						{
							if (this.Nodes.Count > 0)
							{
								SelectNode(this.Nodes[0]);
							}
						}
						else
						{
							SelectNode(this.m_SelectedNode.Parent.FirstNode);
						}
					}
					else
					{
						if (this.Nodes.Count > 0)
						{
							SelectSingleNode(this.Nodes[0]);
						}
					}
				}
				else if (e.KeyCode == Keys.End)
				{
					//Select last node in view.
					if (bShiftSelect)
					{
						if (this.m_SelectedNode.Parent == null)
						{
							if (this.Nodes.Count > 0)
							{
								SelectNode(this.Nodes[this.Nodes.Count - 1]);
							}
						}
						else
						{
							SelectNode(this.m_SelectedNode.Parent.LastNode);
						}
					}
					else
					{
						if (this.Nodes.Count > 0)
						{
							// Starts from the last root node and descends through expanded last
							// children.
							TreeNode trAux = this.Nodes[this.Nodes.Count - 1];
							while (trAux.IsExpanded && trAux.LastNode != null)
							{
								trAux = trAux.LastNode;
							}

							SelectSingleNode(trAux);
						}
					}
				}
				else if (e.KeyCode == Keys.PageUp)
				{
					// Select first visible node in control view.
					int nVisibleCount = this.VisibleCount;
					TreeNode trAux = this.m_SelectedNode;
					while (nVisibleCount > 0 && trAux.PrevVisibleNode != null)
					{
						trAux = trAux.PrevVisibleNode;
						nVisibleCount--;
					}
					this.SelectSingleNode(trAux);
				}
				else if (e.KeyCode == Keys.PageDown)
				{
					// Select last visible node in control view.
					int nVisibleCount = this.VisibleCount;
					TreeNode trAux = this.m_SelectedNode;
					while (nVisibleCount > 0 && trAux.NextVisibleNode != null)
					{
						trAux = trAux.NextVisibleNode;
						nVisibleCount--;
					}
					this.SelectSingleNode(trAux);
				}
				else
				{
					//Select node começando com a letra em causa.
					string search = ((char)e.KeyValue).ToString();
					TreeNode trSelect = this.m_SelectedNode;
					while (trSelect.NextVisibleNode != null)
					{
						trSelect = trSelect.NextVisibleNode;
						if (trSelect.Text.StartsWith(search))
						{
							SelectSingleNode(trSelect);
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.HandleException(ex);
			}
			finally
			{
				EndUpdate();
			}

		}

		#endregion

		#region Methods

		/// <summary>
		/// A new text rebuilds the hit list and returns the first hit. Repeating the same text with
		/// Next advances and wraps, so with 3 hits, index 2 goes back to 0. Previous steps back and
		/// wraps, so index 0 goes to 2. An empty list returns null.
		/// </summary>
		public TreeNode FindTreeNode(string nodeText, bool caseSensitive, SearchDirection direction)
		{
			if (nodeText != lastSearchNodeText)
			{
				lastSeachTreeNodeList.Clear();
				this.lastSearchNodeText = nodeText;
				this.lastSearchIndex = 0;
				FindSearchNodes(this.Nodes, nodeText, caseSensitive);

				if (lastSeachTreeNodeList.Count > 0)
				{
					return lastSeachTreeNodeList[0];
				}

				return null;
			}
			else
			{
				if (lastSeachTreeNodeList.Count > 0)
				{
					if (direction == MultiSelectTreeview.SearchDirection.Next && lastSearchIndex < lastSeachTreeNodeList.Count - 1)
					{
						lastSearchIndex += 1;
						return lastSeachTreeNodeList[lastSearchIndex];
					}
					else if (direction == MultiSelectTreeview.SearchDirection.Next && lastSearchIndex == lastSeachTreeNodeList.Count - 1)
					{
						lastSearchIndex = 0;
						return lastSeachTreeNodeList[lastSearchIndex];
					}
					else if (direction == MultiSelectTreeview.SearchDirection.Previous)
					{
						lastSearchIndex = lastSearchIndex > 0 ? lastSearchIndex - 1 : lastSeachTreeNodeList.Count - 1;
						return lastSeachTreeNodeList[lastSearchIndex];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Walks depth first, parent before children, and includes nodes inside collapsed branches.
		/// Only the case-insensitive match trims and lowercases both sides.
		/// </summary>
		protected virtual void FindSearchNodes(TreeNodeCollection nodes, string nodeText, bool caseSensitive)
		{
			foreach (TreeNode node in nodes)
			{
				if (caseSensitive && node.Text.Contains(nodeText))
				{
					lastSeachTreeNodeList.Add(node);
				}
				else if (!caseSensitive && node.Text.ToLower().Trim().Contains(nodeText.ToLower().Trim()))
				{
					lastSeachTreeNodeList.Add(node);
				}
				if (node.Nodes != null && node.Nodes.Count > 0)
				{
					FindSearchNodes(node.Nodes, nodeText, caseSensitive);
				}
			}
		}

		public void SelectNode(TreeNode node)
		{
			try
			{
				BeginUpdate();
				// With no anchor, or with Ctrl alone held, the node is toggled. Deselecting
				// removes the node from the list but leaves m_SelectedNode on it.
				if (m_SelectedNode == null || ModifierKeys == Keys.Control)
				{
					// First node is always single selected
					bool bSelected = this.m_SelectedNodes.Contains(node);
					ToggleNode(node, !bSelected);
				}
				else if (ModifierKeys == Keys.Shift)
				{
					// Select range of nodes
					TreeNode nodeFirst = m_SelectedNode;
					TreeNode nodeLast = node;

					if (nodeFirst.Parent == nodeLast.Parent)
					{
						// Range of equal parent				
						if (nodeFirst.Index < nodeLast.Index)
						{
							while (nodeFirst != nodeLast)
							{
								nodeFirst = nodeFirst.NextVisibleNode;
								if (nodeFirst == null)
								{
									break;
								}
								else
								{
									ToggleNode(nodeFirst, true);
								}
							}
						}
						else if (nodeFirst.Index != nodeLast.Index)
						{
							while (nodeFirst != nodeLast)
							{
								nodeFirst = nodeFirst.PrevVisibleNode;
								if (nodeFirst == null)
								{
									break;
								}
								else
								{
									ToggleNode(nodeFirst, true);
								}
							}
						}
					}
					else
					{
						// Range of different parents.
						TreeNode nodeFirstAux = nodeFirst;
						TreeNode nodeLastAux = nodeLast;
						// Raises both nodes to a shared level and then to sibling ancestors, whose
						// indexes give the walking direction.
						int nLevelEqual = System.Math.Min(nodeFirstAux.Level, nodeLastAux.Level);

						// Adjust first node
						while (nodeFirstAux.Level > nLevelEqual)
						{
							nodeFirstAux = nodeFirstAux.Parent;
						}

						// Adjust last node
						while (nodeLastAux.Level > nLevelEqual)
						{
							nodeLastAux = nodeLastAux.Parent;
						}

						// Find the equal level parents of these nodes.
						while (nodeFirstAux.Parent != nodeLastAux.Parent)
						{
							nodeFirstAux = nodeFirstAux.Parent;
							nodeLastAux = nodeLastAux.Parent;
						}

						// Start to select
						if (nodeFirstAux.Index < nodeLastAux.Index)
						{
							while (nodeFirst != nodeLast)
							{
								nodeFirst = nodeFirst.NextVisibleNode;
								if (nodeFirst == null)
								{
									break;
								}
								else
								{
									ToggleNode(nodeFirst, true);
								}
							}
						}
						else if (nodeFirstAux.Index == nodeLastAux.Index)
						{
							// Equal ancestor indexes mean one node contains the other, and the
							// shallower node comes first in visible order.
							if (nodeFirst.Level < nodeLast.Level)
							{
								while (nodeFirst != nodeLast)
								{
									nodeFirst = nodeFirst.NextVisibleNode;
									if (nodeFirst == null)
									{
										break;
									}

									ToggleNode(nodeFirst, true);
								}
							}
							else
							{
								while (nodeFirst != nodeLast)
								{
									nodeFirst = nodeFirst.PrevVisibleNode;
									if (nodeFirst == null)
									{
										break;
									}
									else
									{
										ToggleNode(nodeFirst, true);
									}
								}
							}
						}
						else
						{
							while (nodeFirst != nodeLast)
							{
								nodeFirst = nodeFirst.PrevVisibleNode;
								if (nodeFirst == null)
								{
									break;
								}
								else
								{
									ToggleNode(nodeFirst, true);
								}
							}
						}
					}
				}
				else
				{
					// No modifier, or a combination of modifiers, gives a single selection.
					SelectSingleNode(node);
				}

				OnAfterSelect(new TreeViewEventArgs(m_SelectedNode));

			}
			finally
			{
				EndUpdate();
			}
		}

		public void ClearSelectedNodes()
		{
			try
			{
				// Clear the backcolor of selected nodes
				foreach (TreeNode node in this.m_SelectedNodes)
				{
					// Colours are reset before the list is emptied. The finally block still clears
					// the list and the anchor if a colour assignment throws.
					node.BackColor = this.BackColor;
					node.ForeColor = this.ForeColor;
				}
			}
			finally
			{
				this.m_SelectedNodes.Clear();
				this.m_SelectedNode = null;
			}
		}

		#endregion

		#region Private methods

		private void SelectSingleNode(TreeNode node)
		{
			if (node == null)
			{
				return;
			}

			ClearSelectedNodes();
			ToggleNode(node, true);
			// Scrolls and expands parents so the node is in view.
			node.EnsureVisible();
		}

		private void ToggleNode(TreeNode node, bool bSelectNode)
		{
			if (bSelectNode)
			{
				// Selecting always moves the anchor, and the Contains check keeps the list free of
				// duplicates. Any colours set on the node by callers are overwritten in both
				// branches.
				m_SelectedNode = node;
				if (!m_SelectedNodes.Contains(node))
				{
					m_SelectedNodes.Add(node);
				}
				node.BackColor = SystemColors.Highlight;
				node.ForeColor = SystemColors.HighlightText;
			}
			else
			{
				m_SelectedNodes.Remove(node);
				node.BackColor = this.BackColor;
				node.ForeColor = this.ForeColor;
			}
		}

		#endregion
		///Exception handler
		private void HandleException(Exception ex)
		{
			// Exceptions from the event overrides are shown in a message box and are not
			// propagated.
			MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		#region Check parents & children
		/// <summary>
		/// This method uses some basic Linq2Objects code to check the checkstate of a node
		/// </summary>
		/// <param name="node">Pass in the current node</param>
		/// <param name="isChecked">Pass in the check state which will be applied to the node</param>
		public void CheckParents(TreeNode node, bool isChecked)
		{
			// Only checking changes parents, and it goes up the chain until it meets a checked
			// parent. Unchecking never clears a parent. Each Checked assignment raises BeforeCheck
			// and AfterCheck, which can re-enter handlers that call this method.
			var parentNode = node.Parent;

			if (parentNode == null)
				return;

			if (!isChecked && HasCheckedNode(parentNode))
				return;

			if (!parentNode.Checked & isChecked)
			{
				parentNode.Checked = isChecked;
				// Recurse through the parents of the parent
				CheckParents(parentNode, isChecked);
			}
		}
		#endregion

		#region Check parents & children
		/// <summary>
		/// This method uses some basic Linq2Objects code to check the checkstate of a node
		/// </summary>
		/// <param name="node">Pass in the current node</param>
		/// <returns>bool whether or not a node is checked</returns>
		public bool HasCheckedNode(TreeNode node)
		{
			// Looks at direct children only.
			return node.Nodes.Cast<TreeNode>().Any(n => n.Checked);
		}

		#endregion

		#region Check child node based on parent node state
		/// <summary>
		/// This method uses some basic Linq2Objects code to check the checkstate of a node's children
		/// Also in this method, we recurse the tree and toggle child nodes to the correct check state
		/// </summary>
		/// <param name="treeNode">Pass in the current node</param>
		/// <param name="nodeChecked">Pass in the check state which will be applied to the node's children</param>
		public void ToggleCheckForChildNodes(TreeNode treeNode, bool nodeChecked)
		{
			// Every descendant gets the same state, and each assignment raises AfterCheck.
			foreach (TreeNode node in treeNode.Nodes)
			{
				node.Checked = nodeChecked;
				// if the current node has child nodes, call the ToggleCheckForChildNodes method recursively
				if (node.Nodes.Count > 0)
					this.ToggleCheckForChildNodes(node, nodeChecked);
			}
		}
		#endregion

		public enum SearchDirection { Next, Previous }
	}

}
