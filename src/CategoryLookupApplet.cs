/*
 * Drives a modal lookup in which the user browses license type categories in a tree that is filled
 * on demand, and picks one. InitView opens CategoryLookup.aspx in a modal window, and InitialLoad
 * then resets the root node. LoadChildNodes reads the tree's selection state. For the root or a
 * category node, it loads the child categories for that key and queues add-node commands on the
 * page. Each child is also probed for children of its own so that leaves can be marked. OnSelect
 * turns the chosen node id back into a category key and closes the modal with it.
 */
#region Using directives
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

#endregion

namespace Welririx.CDR.BusinessLicense
{
    public class CategoryLookupApplet : ChildVisualApplet
	{
		#region Constant

		private const string m_AppCatImageFile = "CDR/ApplicationTypeCategories.gif";
		/// <summary>
		/// Id of the tree's top node; this and m_Root_ID both hold "Root", so the tests in OnSelect
		/// and PopulateChildNodes match the same node.
		/// </summary>
		private const string m_CATEGORYTYPES_ID = "Root";  
		private const string m_Root_ID = "Root";
		/// <summary>
		/// Category key loaded under the root node: expanding "Root" loads the categories whose
		/// ParentCategory is 1.
		/// </summary>
		private const int m_RootKey = 1;
		/// <summary>
		/// Control id of the tree on CategoryLookup.aspx; every tree state read and tree command
		/// here targets it.
		/// </summary>
		private const string m_Category_Tree_ID = "trCategoryTree";

		#endregion
        protected override string PageUrl
		{
			get
			{
				return this.PagePath + "/CategoryLookup.aspx";
			}
		}

		// Category Lookup Applet result codes
		public struct AppletResultCodes
		{
			/// <summary>
			/// Result code used when the tree control's value is not a TreeSelectionState.
			/// </summary>
			public static long NOTFOUNDTreeState = 1;
			/// <summary>
			/// Result code used when NewComponent returns null for the category collection.
			/// </summary>
			public static long NULLMemoryReference = 2;
		}

		#region Overrides

        protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();
		}

		/// <summary>
		/// Adds the outcome of opening PageUrl as a modal window, with sizes 400 and 536, to a
		/// Success result.
		/// </summary>
		public override Result InitView()
		{
			Result result = Result.Success;
			{
                // For initializing the view
                // @Delegate: for every applet
                // @Return: @see Result

                result += this.OpenModalWindow(this.PageUrl, 400, 536, "Category Popup"); //RMA-10772
			}
			return result;
		}

		protected override Result InitialLoad()
		{
            Result result = Result.Success;
            // The base load's result replaces Success, and the tree is reset only if that load
            // succeeded.
            result = base.InitialLoad();
            if (result.IsSuccess)
            {
                result += this.ResetTree();
            }
            //Just do the Reset, and then user will see the instruction from label on top.
			
			return result;
		}

        public Result ResetTree()
        {
            Result result = Result.Success;
            // Queues a reset of the root node on the page and returns AddCommand's result as is.
            result = Page.AddCommand(new CmdResetNode(m_Category_Tree_ID, m_Root_ID));
            return result;
        }

		public Result OnSelect()
		{
			Result						result;
			result = Result.Success;
			TreeSelectionState						cmTreeSelectionState;
			string						strNewKey;
			string						strNodeId;
			
			// The as cast gives null when the control value is not a TreeSelectionState; in that
			// case nothing happens and Success is returned.
			cmTreeSelectionState = GetControlValue(m_Category_Tree_ID) as TreeSelectionState;
			if (cmTreeSelectionState != null)
			{
				strNodeId = cmTreeSelectionState.ActionNodeId;
				// BLPB entity selected
				if (strNodeId != NullDefault.StringDefault)
				{
					strNewKey = NullDefault.StringDefault;

					// Category node ids have the form key@AT, so the key is the text before the
					// last @AT: "12@AT" gives "12". The root id is passed back unchanged.
					if (strNodeId.Equals(m_CATEGORYTYPES_ID) || (strNodeId.Equals(m_Root_ID)))
						strNewKey = strNodeId;
					else					
						strNewKey = strNodeId.Substring(0, strNodeId.LastIndexOf(@"@AT"));
					result += CloseModalView(true, strNewKey);	
				}
				else
				{
					// An unset action node leaves the modal open and asks the user to choose.
					result += this.OpenMessageBox("Select a Category from the tree.");
				}
			}
			return result;
		}
	
		public Result OnCloseChildWin()
		{
			Result result = Result.Success;
			result += this.CloseModalView(true);
			return result;
		}

		public Result LoadChildNodes()
		{
			Result result;
			result = Result.Success;
			TreeSelectionState cmTreeSelectionState;
			string strNodeId;
			try
			{
				cmTreeSelectionState = GetControlValue(m_Category_Tree_ID) as TreeSelectionState;
				if (cmTreeSelectionState != null)
				{
					strNodeId = cmTreeSelectionState.ActionNodeId;  
					// PopulateChildNodes' result replaces Success here. Exceptions caught below
					// are shown in an error box and are not added to the returned result.
					result = this.PopulateChildNodes(strNodeId);
				}
				else
				{
					result += new Result(AppletResultCodes.NOTFOUNDTreeState,
											 ResultSeverity.ERROR,
											 @"Failed to get TreeState in LoadChildNodes().");
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		private Result PopulateChildNodes(string strNodeId)
		{
			Result result;
			result = Result.Success;
			try
			{
				// Only the root and category nodes (ids ending in @AT) load children; any other id
				// returns Success and leaves the tree as it is.
				if (strNodeId == m_CATEGORYTYPES_ID || strNodeId.EndsWith("@AT"))
				{
					result += GetLicenseTypesChildNodes(strNodeId);
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		public Result GetLicenseTypesChildNodes(string NodeId)
		{
			Result result = Result.Success;
			try
			{
                TreeSelectionState cmTreeSelectionState = this.GetControlValue(m_Category_Tree_ID) as TreeSelectionState;
				if (cmTreeSelectionState != null)
				{
					// The node to fill is read again from the tree's selection state.
					string strNodeId = cmTreeSelectionState.ActionNodeId;
					result += PopulateLicenseTypesChildNodes(strNodeId);
				}
				else
				{
					result += new Result(AppletResultCodes.NOTFOUNDTreeState,
						ResultSeverity.ERROR,
						@"Failed to get TreeState in GetLicenseTypesChildNodes().");
				}
			}
			catch (Exception ex)
			{
                this.OpenErrorBox(ex);
			}
			return result;
		}

	    private Result PopulateLicenseTypesChildNodes(string nodeID)
		{
            Result result = Result.Success;
			try
			{
                // Queues a reset of the node before its children are added.
                Page.AddCommand(new CmdResetNode(m_Category_Tree_ID, nodeID));

                int key;
                // The root maps to category key 1; other ids are parsed from the text before @AT,
                // so "12@AT" gives 12. A non-numeric prefix makes int.Parse throw, and the catch
                // shows it in an error box.
                if (nodeID == m_Root_ID)
                    key = m_RootKey;
                else
                {
                    key = int.Parse(nodeID.Substring(0, nodeID.LastIndexOf("@AT")));
                }

                return PopulateLicCategory(key, nodeID);
			}
			catch (Exception ex)
			{
				this.OpenErrorBox(ex);
			}
			return result;
		}

		private Result PopulateLicCategory(int key, string nodeID)
		{
			Result result = Result.Success;
			try
			{
				result += AddLicCategoryNodes(key, nodeID);
				return result;
			}
			catch (Exception ex)
			{
				this.OpenErrorBox(ex);
				return result;
			}
		}

        private Result AddLicCategoryNodes(int key, string nodeID)
        {
            Result result = Result.Success;
            ILicenseTypeCategoryCollection cmLicenseTypeCategoryCollection;
            try
            {
                // A new collection is created on each call and filtered by ParentCategory = key
                // before Load.
                cmLicenseTypeCategoryCollection = (ILicenseTypeCategoryCollection)this.NewComponent(@"Welririx.CDR.BusinessLicense.LicenseTypeCategoryCollection", CurrentUser);
                if (cmLicenseTypeCategoryCollection != null)
                {
                    cmLicenseTypeCategoryCollection.ParentCategory = key;
                    result += cmLicenseTypeCategoryCollection.Load();
					// NoDataFound means the key has no child categories, so no nodes are added.
					if (result.IsSuccess && result != Result.NoDataFound)
						foreach (ILicenseTypeCategory cmLicenseTypeCategory in cmLicenseTypeCategoryCollection)
					{
						// Stops at the next child once any step has made the accumulated result a
						// failure.
						if (!result.IsSuccess)
						{
							break;
						}
						int intLicenseTypeCategoryKey = cmLicenseTypeCategory.LicenseTypeCategoryKey;
						string strCategoryName = cmLicenseTypeCategory.CategoryName;
						// Add a tree node for LicenseTypeCategory, whether or not its associated with Multi License Types.
						string strNodeKey = (intLicenseTypeCategoryKey).ToString() + @"@AT";
						TreeNodeWeb crTreeNodeWeb = new TreeNodeWeb(strNodeKey, strCategoryName);
						crTreeNodeWeb.IconUrl = @"folder";
						result += Page.AddCommand(new CmdAddTreeNode(m_Category_Tree_ID, nodeID, crTreeNodeWeb));
						// Determine if it has more child nodes. Set to no more if no.
						Boolean bHasChildren = false;
						// Each added child costs one more collection load to learn whether it has
						// children of its own.
						result += CategoryHasChildNodes(intLicenseTypeCategoryKey, out bHasChildren);
						if (result.IsSuccess)
						{
							// A child without subcategories gets CmdNoMoreTreeNodes so the tree
							// knows it has nothing below it.
							if (!bHasChildren)
								Page.AddCommand(new CmdNoMoreTreeNodes(m_Category_Tree_ID, strNodeKey));
						}
					}
				}
				else
				{
					result += new Result(AppletResultCodes.NULLMemoryReference, ResultSeverity.ERROR, @"Failed to create LicenseTypeCategoryCollection component in AddLicCategoryNodes().");
				}
				return result;
			}
			catch (Exception ex)
			{
				this.OpenErrorBox(ex);
				return result;
			}
		}

		/// <summary>
		/// Sets bHasChildren only when loading categories with ParentCategory = nodeKey succeeds
		/// with data. The load result replaces Success rather than being added to it. There is no
		/// catch here, so exceptions reach the catch in AddLicCategoryNodes.
		/// </summary>
		private Result CategoryHasChildNodes(int nodeKey, out Boolean bHasChildren)
		{
			Result result = Result.Success;
			bHasChildren = false;
			ILicenseTypeCategoryCollection cmLicenseTypeCategoryCollection;
			cmLicenseTypeCategoryCollection = (ILicenseTypeCategoryCollection)this.NewComponent(@"Welririx.CDR.BusinessLicense.LicenseTypeCategoryCollection", CurrentUser);
			if (cmLicenseTypeCategoryCollection != null)
			{
				cmLicenseTypeCategoryCollection.ParentCategory = nodeKey;
				result = cmLicenseTypeCategoryCollection.Load();
				if (result.IsSuccess && result != Result.NoDataFound)
				{
					bHasChildren = true;
				}
			}
			else
			{
				result += new Result(AppletResultCodes.NULLMemoryReference, ResultSeverity.ERROR, @"Failed to create LicenseTypeCategoryCollection component in CategoryHasChildNodes().");
			}
			return result;
		}

		#endregion
	}
}
