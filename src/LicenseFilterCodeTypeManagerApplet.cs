/*
 * Drives a web tree for maintaining filter groups and the code links each group holds, in three
 * families: license type with license category (LL), review type with review result (RR), and
 * inspection type with inspection result (IR). The tree has three levels, and each node id carries
 * its own meaning: CAT_ roots, GROUP_ nodes shaped GROUP_<name>¯<family>, and CODE_ leaves shaped
 * CODE_<name>¯<kind><family>. LoadChildren, LoadGrid and the group handlers all parse these ids,
 * so their prefixes and the ¯ separator must stay in step. Picking a CODE_ leaf makes LoadGrid
 * store the group's key under CurrentGroupKey and show that link collection's grid, and each link
 * add and delete handler needs that key. Group create and modify share one FilterGroup component
 * and pass the target node and mode to OnCreateGroupSave through the ActionNodeId and CurrentMode
 * state values.
 */
namespace Welririx.CDR.BusinessLicense
{
	using Welririx.CDR;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;
	using Welririx.CDR.BusinessLicense;
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public class LicenseFilterCodeTypeManagerApplet : VisualApplet 
	{
		#region Class Members

		//Top Component
		private const string		m_GroupId = "FilterGroup";
		/// <summary>
		/// SetDefaultValues registers three further FilterGroup components under these ids, in the
		/// same way as m_GroupId.
		/// </summary>
		private const string		m_LLGroupId = "LLFilterGroup";
		private const string		m_RRGroupId = "RRFilterGroup";
		private const string		m_IRGroupId = "IRFilterGroup";
		//Children Component
		private const string		m_LicTypeGroupLinkColl			= "LicTypeGroupLinkCollection";
		/// <summary>
		/// These ids, together with m_LicTypeGroupLinkColl above, do two jobs. They are the
		/// CompList keys for the six link collections, and they are the substrings that AddGridRows
		/// looks for in a grid's Bind to pick the add routine.
		/// </summary>
		private const string		m_LicenseCategoryGroupLinkColl	= "LicenseCategoryGroupLinkCollection";
		private const string		m_ReviewTypeGroupLinkColl		= "ReviewTypeGroupLinkCollection";
		private const string		m_ReviewResultGroupLinkColl		= "ReviewResultGroupLinkCollection";
		private const string		m_InspectionTypeGroupLinkColl	= "InspectionTypeGroupLinkCollection";
		private const string		m_InspectionResultGroupLinkColl	= "InspectionResultGroupLinkCollection";
		//StateValue Key
		private const string		m_CurrentGroupKey = "CurrentGroupKey";
		//TreeId
		private const string		m_treeId = "trFilterGroupTree";
		//Mode
		private const string		m_cvGroupId = "LicType";
		private const string		m_cvTypeCollId = "CodeViolationTypeCollection";
		private const string		m_inspCVGroupId = "InspectionTypeCodeViolationGroup";
		private const string		m_revCVGroupId = "ReviewTypeCodeViolationGroup";

		// Root node ID
		private const string	m_root_id = "";
		
		#endregion
		
		/// <summary>
		/// LicenseFilterCodeTypeManagerApplet
		/// </summary>
		public LicenseFilterCodeTypeManagerApplet()
		{
		}
		
		#region Propreties Region
		/// <summary>
		/// PageUrl
		/// </summary>
		protected override string PageUrl
		{
			get 
			{
				// The tree page sits under the base page path. InitView hands this URL to
				// SetViewPage for the first draw.
				return base.PagePath + "/LicenseFilterCodeTypeManagerTree.aspx";
			}
		}

		/// <summary>
		/// Get's the VContext Session[SessionPopupSource] key.
		/// </summary>
		protected string SessionPopupSource 
		{
			// Suffixing the instance id keeps the saved popup source separate for each applet
			// instance, so two open instances do not read each other's source control id.
			get { return this.VContext.InstanceId + "_SOURCE"; }
		}

		#endregion

		#region Base Class Event Handlers Region

		/// <summary>
		/// Remove all of the session values pertaining to this applet.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			// The base cleanup runs first. The keys cleared here are state this applet writes
			// itself: the mode and node id read by OnCreateGroupSave, the popup source key, and
			// the group key that LoadGrid saves for the link grids.
			base.CleanUpStateSettings ();
			
			this.ClearStateValue("CurrentMode");
			this.ClearStateValue("ActionNodeId");

			this.ClearStateValue(SessionPopupSource);
			this.ClearStateValue(m_CurrentGroupKey);

			//Clear Unused State
			this.ClearStateValue("TypeKey");
			this.ClearStateValue("AddOrUpdate");
		}

		/// <summary>
		/// Call routine to Set the entitlements on all of the components included in this applet.
		/// </summary>
		/// <returns></returns>
		protected override Result SetDefaultValues()
		{			
			// The result starts as success, so any failure comes from the base call or is absent.
			// An exception during component creation goes to an error box, and the current result
			// is still returned.
			Result r = Result.Success ;

			//Clear Unused State
			this.ClearStateValue("TypeKey");
			
			try
			{
				// Components are added only after the base defaults succeed. Each block checks
				// CompList first, so a repeated call never registers a second component under the
				// same id.
				r = base.SetDefaultValues () ;
				
				//Make sure that initial component got loaded corectly.
				if (r.IsSuccess)
				{
					//Add in the Component
					if (CompList.GetByID(m_GroupId) == null)
					{
						// A null from NewComponent leaves the id unregistered. The handlers that
						// later fetch this id then either skip their work or return a critical
						// result.
						IFilterGroup group = (IFilterGroup) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FilterGroup", null, CurrentUser);;
						if (group != null)
						{
							// The id given here is the key that OnCreateGroup, OnModifyGroup,
							// OnConfirmDeleteGroup and OnCreateGroupSave pass to CompList.GetByID.
							CompList.Add(group, m_GroupId);
						}
					}

					if (CompList.GetByID(m_LLGroupId) == null)
					{
						IFilterGroup ll = (IFilterGroup) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FilterGroup", null, CurrentUser);;
						if (ll != null)
						{
							CompList.Add(ll, m_LLGroupId);
						}
					}

					if (CompList.GetByID(m_RRGroupId) == null)
					{
						IFilterGroup rr = (IFilterGroup) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FilterGroup", null, CurrentUser);;
						if (rr != null)
						{
							CompList.Add(rr, m_RRGroupId);
						}
					}

					if (CompList.GetByID(m_IRGroupId) == null)
					{
						IFilterGroup ir = (IFilterGroup) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FilterGroup", null, CurrentUser);;
						if (ir != null)
						{
							CompList.Add(ir, m_IRGroupId);
						}
					}

					// The six link collections are created empty. LoadGrid and the link handlers
					// clear and reload them for whichever group is selected.
					if (CompList.GetByID(m_LicTypeGroupLinkColl) == null)
					{
						ILicTypeGroupLinkCollection licTypeGroupLinkCollection = (ILicTypeGroupLinkCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.LicTypeGroupLinkCollection", null, CurrentUser);;
						if (licTypeGroupLinkCollection != null)
						{
							CompList.Add(licTypeGroupLinkCollection, m_LicTypeGroupLinkColl);
						}
					}

					if (CompList.GetByID(m_LicenseCategoryGroupLinkColl) == null)
					{
						ILicenseCategoryGroupLinkCollection licCategoryGroupLinkCollection = (ILicenseCategoryGroupLinkCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.LicenseCategoryGroupLinkCollection", null, CurrentUser);;
						if (licCategoryGroupLinkCollection != null)
						{
							CompList.Add(licCategoryGroupLinkCollection, m_LicenseCategoryGroupLinkColl);
						}
					}

					if (CompList.GetByID(m_ReviewTypeGroupLinkColl) == null)
					{
						IReviewTypeGroupLinkCollection reviewTypeGroupLinkCollection = (IReviewTypeGroupLinkCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeGroupLinkCollection", null, CurrentUser);;
						if (reviewTypeGroupLinkCollection != null)
						{
							CompList.Add(reviewTypeGroupLinkCollection, m_ReviewTypeGroupLinkColl);
						}
					}

					if (CompList.GetByID(m_ReviewResultGroupLinkColl) == null)
					{
						IReviewResultGroupLinkCollection reviewResultGroupLinkCollection = (IReviewResultGroupLinkCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewResultGroupLinkCollection", null, CurrentUser);;
						if (reviewResultGroupLinkCollection != null)
						{
							CompList.Add(reviewResultGroupLinkCollection, m_ReviewResultGroupLinkColl);
						}
					}

					if (CompList.GetByID(m_InspectionTypeGroupLinkColl) == null)
					{
						IInspectionTypeGroupLinkCollection inspTypeGroupLinkCollection = (IInspectionTypeGroupLinkCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeGroupLinkCollection", null, CurrentUser);;
						if (inspTypeGroupLinkCollection != null)
						{
							CompList.Add(inspTypeGroupLinkCollection, m_InspectionTypeGroupLinkColl);
						}
					}

					if (CompList.GetByID(m_InspectionResultGroupLinkColl) == null)
					{
						IInspectionResultGroupLinkCollection inspResultGroupLinkCollection = (IInspectionResultGroupLinkCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionResultGroupLinkCollection", null, CurrentUser);;
						if (inspResultGroupLinkCollection != null)
						{
							CompList.Add(inspResultGroupLinkCollection, m_InspectionResultGroupLinkColl);
						}
					}
				}
			}
			catch (Exception dataException)
			{				
				// The error box stands in for a returned failure: the result still holds whatever
				// the base call produced.
				OpenErrorBox(dataException);
			}

			return r;
		}

		/// <summary>
		/// Performs the first draw process.
		/// </summary>
		public override Result InitView()
		{
			//Pass the control to the UCC.
			return SetViewPage(this.PageUrl);
		}

		/// <summary>
		/// InitialLoad
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			try
			{
				// The three calls below each add one root node. Their results are combined with +=
				// onto the base load's result, so the returned result reflects all four.
				result = base.InitialLoad ();

				//Load the tree with the root nodes.
				//Root Nodes for Baisc Code Filter
				result += InitialFilterGroup("LL","License Type - License Category","none"); 
				// The first argument must match the LL, RR and IR tests inside InitialFilterGroup
				// and the root ids that the group handlers compare against.
				result += InitialFilterGroup("RR","Review - Result","none"); 
				result += InitialFilterGroup("IR","Inspection - Result","none"); 
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}
		#endregion		
		#region Event Handling Routine Region

		/// <summary>
		/// Initialize the filter set up tree
		/// </summary>
		/// <param name="RootNodeTextIndex"></param>
		/// <param name="DisplayText"></param>
		/// <param name="imageFile"></param>
		/// <returns></returns>
		protected Result InitialFilterGroup(string RootNodeTextIndex,string DisplayText,string imageFile)
		{
			// RootNodeTextIndex builds the root id, so LL gives CAT_LLRoot, the id that
			// OnCreateGroupSave tests. It also picks the group type filter below.
			Result				result = Result.Success ;
			TreeNodeWeb			treeNode;
						
			treeNode = new TreeNodeWeb("CAT_" + RootNodeTextIndex + "Root", DisplayText);
			treeNode.IconUrl = "none";
			treeNode.IsInitiallyExpanded = false;

			//Add a context menu item
			MenuCommand menu1 = new MenuCommand("Create a group", "OnCreateGroup");
			// This menu item raises OnCreateGroup, which is how that handler receives a CAT_ root
			// as its action node.
			treeNode.ContextMenu.Add(menu1);

			// The root is added before any database access, so it is sent to the page even if the
			// group query below fails.
			result += Page.AddCommand(new CmdAddRootTreeNode(m_treeId, treeNode));

			// The group collection is loaded here only to learn whether this family has any groups
			// at all. The group nodes themselves are added by LoadCategoryNode.
			IFilterGroupCollection groupColl = (IFilterGroupCollection)NewComponent("Welririx.CDR.BusinessLicense.FilterGroupCollection", base.CurrentUser);
			if (groupColl != null)
			{
				DBOperativeCollection dboColl = new DBOperativeCollection();
				// Each family filters on its own CDRFilterCodeGroupType value. An index other than
				// LL, IR or RR adds no filter.
				if (RootNodeTextIndex == "LL")
				{
					dboColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.LicenseLicCate));
				}
				else if (RootNodeTextIndex == "IR")
				{
					dboColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.InspType_InspRes));
				}
				else if (RootNodeTextIndex == "RR")
				{
					dboColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.RevType_RevRes));
				}
				
				// The load result replaces the result of adding the root, and it is what the
				// method returns.
				result = groupColl.Load(dboColl);
				if (result.IsSuccess && result.IsNoDataFound)
				{
					// With no groups found, the tree is told that this root has no more nodes
					// under it.
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, treeNode.NodeId));
				}
			}

			return result;
		}

		#region Event Area

		#region Pop Up
		
		/// <summary>
		/// OnReviewResPopup
		/// </summary>
		/// <returns></returns>
		public Result OnReviewResPopup()
		{
			Result result = Result.Success;

			// The id of the control that raised the popup is kept in session, so
			// OnResultPopupClosed knows which control to fill when the child applet returns.
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			// The control's current text seeds the ReviewResult code handed to the popup applet.
			// The cast requires that control's value to be a string.
			string resultCode = (string) GetControlValue(this.VContext.SourceID);
			IReviewResult reviewResult = (IReviewResult) NewComponent("Welririx.CDR.BusinessLicense.ReviewResult");
			reviewResult.Code = resultCode;

			// OnResultPopupClosed is registered as the close callback. It is shared with the
			// inspection result popup, which saves its source the same way.
			result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewResultCodePopupApplet", new EventDelegate(OnResultPopupClosed), reviewResult);
			return result;
		}

		/// <summary>
		/// OnInspectionResPopup
		/// </summary>
		/// <returns></returns>
		public Result OnInspectionResPopup()
		{
			Result result = Result.Success;

			// Same flow as OnReviewResPopup, but with an InspectionResult seed and the inspection
			// result popup applet.
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			string resultCode = (string) GetControlValue(this.VContext.SourceID);
			IInspectionResult inspResult = (IInspectionResult) NewComponent("Welririx.CDR.BusinessLicense.InspectionResult");
			inspResult.Code = resultCode;

			result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseInspectionResultCodePopupApplet", new EventDelegate(OnResultPopupClosed), inspResult);
			return result;
		}
		
		/// <summary>
		/// OnResultPopupClosed
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public Result OnResultPopupClosed(params object[] info)
		{
			Result result = Result.Success;

			// Nothing is written back unless the popup returned a GridState and a source id is
			// still in session. Any other return leaves the source control untouched and reports
			// success.
			if (info != null && info.Length > 0)
			{
				if ((info[0] is GridState) == true && VContext.Session[SessionPopupSource] != null)
				{
					string SourceId = (string) VContext.Session[SessionPopupSource]; 
					// The session entry is removed before the value is written, so a second close
					// callback finds no source and does nothing.
					VContext.Session.Remove(SessionPopupSource); // No longer Used remove it.
			
					GridState gs = info[0] as GridState;        
		            // Only a selected key is written. It is converted to a string and set on the
		            // control that opened the popup.
		            if (gs.SelectedKey != null) 
					{                
						// Set the value on the HWC control page    
						result = SetControlValue(SourceId, Converter.CastToString(gs.SelectedKey));
			        }  
				}
			}
			return result;
		}
		#endregion

		#region Add GridRow
		
		/// <summary>
		/// Reuse add new coding.
		/// </summary>
		/// <param name="grid"></param>
		/// <returns></returns>
		protected override Result AddGridRows (GridState grid)
		{
			// Receives the grid whose new rows are to be saved and searches its Bind for each link
			// collection id.
			Result result = Result.Success;
			// The tests are separate ifs, not else-if, so every matching id runs its add routine,
			// and the last one to run sets the returned result.
			if (grid.Bind.IndexOf (m_LicTypeGroupLinkColl) > -1)
			{				
				result = AddLicTypeGroupLinkGridRow(grid);
			}

			if (grid.Bind.IndexOf (m_LicenseCategoryGroupLinkColl) > -1)
			{				
				result = AddLicenseCategoryGroupLinkGridRow(grid);
			}

			// The inspection and review type routines read grid.SelectedRows rather than
			// AddedRows, which are the same rows their popup callbacks pass in.
			if (grid.Bind.IndexOf (m_InspectionTypeGroupLinkColl) > -1)
			{				
				result = AddInspectionTypeGroupLinkGridRow(grid);
			}

			if (grid.Bind.IndexOf (m_InspectionResultGroupLinkColl) > -1)
			{				
				result = AddInspectionResultGroupLinkGridRow(grid);
			}

			if (grid.Bind.IndexOf (m_ReviewTypeGroupLinkColl) > -1)
			{				
				result = AddReviewTypeGroupLinkGridRow(grid);
			}

			if (grid.Bind.IndexOf (m_ReviewResultGroupLinkColl) > -1)
			{				
				result = AddReviewResultGroupLinkGridRow(grid);
			}
			// If no collection id appears in the Bind, the result stays success and nothing is
			// added.
			return result;
		}
		#endregion

		#region Load Grid

		/// <summary>
		/// LoadGrid
		/// </summary>
		/// <returns></returns>
		public void LoadGrid()
		{
			try
			{	
				Result result = Result.Success;
				
                // The tree's control value carries the node the user acted on. Without a
                // selection, neither the grid nor the stored group key changes.
                TreeSelectionState selection = GetControlValue(m_treeId) as TreeSelectionState;
                if (selection != null)
				{
					// Only CODE_ leaves have grids. Any other node, CAT_ or GROUP_, closes the
					// current grid and clears the stored group key.
					string nodeId = selection.ActionNodeId;
                    
					// Load code search based on group
					if (nodeId.StartsWith ("CODE_"))
					{
						// The group name sits between the five-character CODE_ prefix and the
						// first ¯. For CODE_Retail¯LicenseTypeLL the ¯ is at index 11, so
						// Substring(5, 6) gives Retail.
						string groupName = nodeId.Substring(5, nodeId.IndexOf ("¯")-5);
						IFilterGroup group = (IFilterGroup) NewComponent ("Welririx.CDR.BusinessLicense.FilterGroup", CurrentUser);
						if (group != null)
						{
							// Groups are looked up by name: LoadByID runs with only Name set on a
							// fresh component.
							group.Name = groupName;
							result = group.LoadByID ();
							// A group that cannot be loaded shows Invalid Group Name, and any
							// group key saved earlier stays in state.
							if (result.IsSuccess && !result.IsNoDataFound)
							{
								//Save the group key in the state values.
								//this state will be use to load Editable and Non-editable grid.
								this.SaveStateValue(m_CurrentGroupKey, group.FilterGroupKey);

								// The key saved above is read by every link add and delete handler
								// until CloseGrid clears it.
								DBOperativeCollection dboColl = new DBOperativeCollection();
								// The text after the ¯ names the code kind and family, as built by
								// LoadGroupNode. Each branch clears its collection, loads the
								// links whose group name matches, and swaps that collection's grid
								// control into uccFilterCodeType.
								if (nodeId.EndsWith("¯LicenseTypeLL"))
								{
									ILicTypeGroupLinkCollection licTypeGroupLinkCollection = (ILicTypeGroupLinkCollection)CompList.GetByID(m_LicTypeGroupLinkColl);
									if (licTypeGroupLinkCollection != null)
									{
										// Clearing first drops rows left from a group shown
										// earlier, because the same collection component is reused
										// for every selection.
										licTypeGroupLinkCollection.Clear();
										dboColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "LicTypeGroupLink.FilterGroup.Name", ComparisonOperator.Equal, groupName));
										licTypeGroupLinkCollection.Load(dboColl);
										// The grid control is swapped in only after the load, so
										// it starts from the collection of the group just
										// selected.
										SwapView("uccFilterCodeType", base.PagePath +"/LicenseLicTypeGroupGrid.ascx");
									}
									else
									{
										OpenMessageBox("Unable to load LicTypeGroupLinkCollection into the grid.");
									}
								}
								else if (nodeId.EndsWith("¯LicenseCategoryLL"))
								{
									// For a group flagged ShowAllCode, the category grid is
									// replaced by the blank message view. The two result nodes
									// follow the same rule, while the type nodes show their grid
									// whatever the flag.
									if (!group.ShowAllCode)
									{
										ILicenseCategoryGroupLinkCollection licCatGroupLinkCollection = (ILicenseCategoryGroupLinkCollection)CompList.GetByID(m_LicenseCategoryGroupLinkColl);
										if (licCatGroupLinkCollection != null)
										{
											licCatGroupLinkCollection.Clear();
											dboColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "LicenseCategoryGroupLink.FilterGroup.Name", ComparisonOperator.Equal, groupName));
											licCatGroupLinkCollection.Load(dboColl);
											SwapView("uccFilterCodeType", base.PagePath +"/LicenseLicenseCategoryGroupGrid.ascx");
										}
										else
										{
											OpenMessageBox("Unable to load LicenseCategoryGroupLinkCollection into the grid.");
										}
									}
									else
									{
										SwapView("uccFilterCodeType", base.PagePath +"/LicenseBlankMsg.ascx");
									}
								}
								else if (nodeId.EndsWith("¯InspectionTypeIR"))
								{
									IInspectionTypeGroupLinkCollection inspTypeGroupLinkCollection = (IInspectionTypeGroupLinkCollection)CompList.GetByID(m_InspectionTypeGroupLinkColl);
									if (inspTypeGroupLinkCollection != null)
									{
										inspTypeGroupLinkCollection.Clear();
										dboColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "InspectionTypeGroupLink.FilterGroup.Name", ComparisonOperator.Equal, groupName));
										inspTypeGroupLinkCollection.Load(dboColl);
										SwapView("uccFilterCodeType", base.PagePath +"/LicenseInspectionTypeGroupGrid.ascx");
									}
									else
									{
										OpenMessageBox("Unable to load InspectionTypeGroupLinkCollection into the grid.");
									}
								}
								else if (nodeId.EndsWith("¯ResultIR"))
								{
									if (!group.ShowAllCode)
									{
										IInspectionResultGroupLinkCollection inspResultGroupLinkCollection = (IInspectionResultGroupLinkCollection)CompList.GetByID(m_InspectionResultGroupLinkColl);
										if (inspResultGroupLinkCollection != null)
										{
											inspResultGroupLinkCollection.Clear();
											dboColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "InspectionResultGroupLink.FilterGroup.Name", ComparisonOperator.Equal, groupName));
											inspResultGroupLinkCollection.Load(dboColl);
											SwapView("uccFilterCodeType", base.PagePath +"/LicenseInspectionResultGroupGrid.ascx");
										}
										else
										{
											OpenMessageBox("Unable to load InspectionResultGroupLinkCollection into the grid.");
										}
									}
									else
									{
										SwapView("uccFilterCodeType", base.PagePath +"/LicenseBlankMsg.ascx");
									}
								}
								else if (nodeId.EndsWith("¯ReviewTypeRR"))
								{
									IReviewTypeGroupLinkCollection reviewTypeGroupLinkCollection = (IReviewTypeGroupLinkCollection)CompList.GetByID(m_ReviewTypeGroupLinkColl);
									if (reviewTypeGroupLinkCollection != null)
									{
										reviewTypeGroupLinkCollection.Clear();
										dboColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewTypeGroupLink.FilterGroup.Name", ComparisonOperator.Equal, groupName));
										reviewTypeGroupLinkCollection.Load(dboColl);
										SwapView("uccFilterCodeType", base.PagePath +"/LicenseReviewTypeGroupGrid.ascx");
									}
									else
									{
										OpenMessageBox("Unable to load ReviewTypeGroupLinkCollection into the grid.");
									}
								}
								else if (nodeId.EndsWith("¯ResultRR"))
								{
									if (!group.ShowAllCode)
									{
										IReviewResultGroupLinkCollection reviewResultGroupLinkCollection = (IReviewResultGroupLinkCollection)CompList.GetByID(m_ReviewResultGroupLinkColl);
										if (reviewResultGroupLinkCollection != null)
										{
											reviewResultGroupLinkCollection.Clear();
											dboColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "ReviewResultGroupLink.FilterGroup.Name", ComparisonOperator.Equal, groupName));
											reviewResultGroupLinkCollection.Load(dboColl);
											SwapView("uccFilterCodeType", base.PagePath +"/LicenseReviewResultGroupGrid.ascx");
										}
										else
										{
											OpenMessageBox("Unable to load ReviewResultGroupLinkCollection into the grid.");
										}
									}
									else
									{
										SwapView("uccFilterCodeType", base.PagePath +"/LicenseBlankMsg.ascx");
									}
								}
							}
							else
							{
								OpenMessageBox("Invalid Group Name.");
							}
						}
						else
						{
							OpenMessageBox("Unable to create filter group component.");
						}
					}
					else
					{
						// Reached for CAT_ and GROUP_ nodes, which have no link grid of their own.
						CloseGrid();
					}				
				}
			}

			catch (Exception dataException)
			{				
				OpenErrorBox(dataException);
			}
		}
		#endregion	
	
		#region Delete Group Routine
		/// <summary>
		/// Only asks for confirmation. The answer arrives in OnConfirmDeleteGroup through the
		/// delegate.
		/// </summary>
		public Result OnDeleteGroup()
		{
			Result result = Result.Success;
			
			result = OpenMessageBox("Do you want to remove this group?", CmdShowMessageBox.MessageBoxType.YesNo, new EventDelegate(OnConfirmDeleteGroup), new CmdShowMessageBox.MessageBoxButton[]{CmdShowMessageBox.MessageBoxButton.No} );
			
			return result;
		}

		/// <summary>
		/// Deletes the selected filter group once the user has confirmed it.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public Result OnConfirmDeleteGroup(params object [] obj)
		{
			Result result = Result.Success ;

			try
			{
				// Only an answer of Yes deletes. An empty argument array or any other answer
				// returns success with nothing changed.
				if (obj.Length > 0 && Converter.CastToString(obj[0]).Equals("Yes"))
				{
					// The shared group component is reused as the load target, so its fields are
					// overwritten by the group being deleted.
					IFilterGroup group = (IFilterGroup) CompList.GetByID(m_GroupId);
					if (group != null)
					{
						TreeSelectionState selection = GetControlValue(m_treeId) as TreeSelectionState;
                        if (selection != null)
						{
							string nodeId = selection.ActionNodeId.ToString ();
							// The action node here is a GROUP_ node. For GROUP_Retail¯LL the ¯ is
							// at index 12, so Substring(6, 6) gives Retail.
							int startIndex = 6; // "GROUP_"
							int endIndex = nodeId.IndexOf ("¯");
							string groupName = nodeId.Substring (startIndex, endIndex - startIndex);
							
							group.Name = groupName;
							result = group.LoadByID ();
							if (result.IsSuccess && !result.IsNoDataFound)
							{
								string parentNodeId = "";
								// The parent root is derived from the loaded group's type, so the
								// right CAT_ node can be rebuilt after the delete. A type outside
								// the three leaves it empty, and LoadChildren then adds nothing.
								if (group.GroupType == CDRFilterCodeGroupType.LicenseLicCate)
								{
									parentNodeId = "CAT_LLRoot";
								}
								else if (group.GroupType == CDRFilterCodeGroupType.InspType_InspRes)
								{
									parentNodeId = "CAT_IRRoot";
								}
								else if (group.GroupType == CDRFilterCodeGroupType.RevType_RevRes)
								{
									parentNodeId = "CAT_RRRoot";
								}

								// The parent is reloaded and the grid closed only when the delete
								// succeeds. A failed delete returns its result and leaves the tree
								// as it was.
								result = group.Delete();
								
								if (result.IsSuccess)
								{
									// LoadChildren re-sends the root's remaining groups. CloseGrid
									// then clears the group key, which could otherwise still refer
									// to the deleted group.
									LoadChildren(parentNodeId);
									CloseGrid();
								}
							}
							else
							{
								OpenMessageBox("Cannot load selected group.");
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}

			return result;
		}
		#endregion	
		
		#region Modify Routine
		/// <summary>
		/// Loads the group named by the selected GROUP_ node into the shared component and opens
		/// the group dialog in UPDATE mode. The save itself happens in OnCreateGroupSave.
		/// </summary>
		public Result OnModifyGroup()
		{
			Result result = Result.Success;
			
			try
			{				
				IFilterGroup group = (IFilterGroup) CompList.GetByID(m_GroupId);
				if (group != null)
				{
					TreeSelectionState selection = GetControlValue(m_treeId) as TreeSelectionState;
                    if (selection != null)
					{
						string nodeId = selection.ActionNodeId.ToString ();
						int startIndex = 6; // "GROUP_"
						int endIndex = nodeId.IndexOf ("¯");
						// Group name parsing matches OnConfirmDeleteGroup: the text after the six
						// characters of GROUP_, up to the first ¯.
						string groupName = nodeId.Substring (startIndex, endIndex - startIndex);
						
						group.Name = groupName;
						result = group.LoadByID ();
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							string parentNodeId = "";
							if (group.GroupType == CDRFilterCodeGroupType.LicenseLicCate)
							{
								parentNodeId = "CAT_LLRoot";
							}
							else if (group.GroupType == CDRFilterCodeGroupType.InspType_InspRes)
							{
								parentNodeId = "CAT_IRRoot";
							}
							else if (group.GroupType == CDRFilterCodeGroupType.RevType_RevRes)
							{
								parentNodeId = "CAT_RRRoot";
							}
							
							// ActionNodeId holds the parent CAT_ root, not the group node, so
							// OnCreateGroupSave hands that root id on after saving.
							this.SaveStateValue ("ActionNodeId", parentNodeId);
							this.SaveStateValue ("CurrentMode", "UPDATE");
							// The dialog page, opened at 450 by 286, is the same one group
							// creation uses. CurrentMode tells the save handler which path to
							// take.
							result = OpenModalWindow (base.PagePath + "/LicenseFilterCodeManagerFilterGroup.aspx", 450, 286, "Modify a Filter Group");
						}
						else
						{
							OpenMessageBox("Cannot load selected group.");
						}
					}
				}

			}
			catch(Exception ex)
			{
				OpenErrorBox(ex); 
			}

			return result;
		}
		
		/// <summary>
		/// OnFilterSetupClosed
		/// </summary>
		/// <returns></returns>
		public Result OnFilterSetupClosed ()
		{
			// Clearing CompList drops every registered component, so the handlers that fetch them
			// by id find nothing until SetDefaultValues registers them again.
			CompList.Clear ();
			return CloseView ();
		}

		#endregion		
		#region Create Routine
		/// <summary>
		/// Prepares the group dialog for a new group under the CAT_ root the user acted on.
		/// </summary>
		public Result OnCreateGroup()
		{
			Result result = Result.Success;

			try
			{
				//Clear the controls out.
				IFilterGroup group = (IFilterGroup) CompList.GetByID(m_GroupId);
				if (group != null)
				{
					// Clearing the shared group removes fields left by an earlier modify or
					// delete, since OnCreateGroupSave reads the new group's name and fields from
					// this component.
					group.Clear();

					TreeSelectionState selection = GetControlValue(m_treeId) as TreeSelectionState;
                    if (selection != null)
					{
						// Here the action node is the root itself, unlike OnModifyGroup, which
						// stores the parent of a group node.
						string nodeId = selection.ActionNodeId.ToString ();
						
						//Save the action node id into state value, it will be use in the callback routine
						//(OnCreateGroupSave) to determine which type of group we need to create.
						this.SaveStateValue ("ActionNodeId", nodeId);

						//Save the mode to the state value for the same reason as action node Id.
						this.SaveStateValue ("CurrentMode", "ADD");
						
						//Open up the modal window on the user control.
						result = OpenModalWindow (base.PagePath + "/LicenseFilterCodeManagerFilterGroup.aspx", 450, 286, "Create a Filter Group");
					}
				}

			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}


		/// <summary>
		/// Insert new filter group group into the DB.
		/// </summary>
		/// <returns></returns>
		public Result OnCreateGroupSave()
		{
			Result result = Result.Success;

			try
			{
				IFilterGroup group = (IFilterGroup) CompList.GetByID(m_GroupId);
				// Nothing is saved unless the shared group exists and the page controls pass
				// validation. In either of those cases the method returns success.
				if (group != null && ValidatePageControls())
				{
					// Both values were stored by OnCreateGroup or OnModifyGroup. ActionNodeId is a
					// CAT_ root id in either mode, and a missing CurrentMode would throw on
					// ToUpper.
					string nodeId = (string) GetStateValue("ActionNodeId");
					string currentMode = (string) GetStateValue("CurrentMode");

					// A separate component is loaded by the entered name, so the lookup does not
					// overwrite the shared group that carries the values being saved.
					IFilterGroup saveGroup = (IFilterGroup) NewComponent("Welririx.CDR.BusinessLicense.FilterGroup", CurrentUser);;
					if (saveGroup != null)
					{	
						saveGroup.Name = group.Name;
						// The lookup result decides the outcome: a no-data-found result means no
						// group holds this name.
						result = saveGroup.LoadByID();

						// ADD mode saves only when the name is free. Any other outcome that is not
						// flagged as no data found puts the duplicate message on ebGroupName.
						if (currentMode.ToUpper() == "ADD")
						{
							//if successful and no data found, then save and add new.
							if (result.IsSuccess && result.IsNoDataFound)
							{
								//Based on the action node id, we need to create either
								//ll or rr or ir group.
								if (nodeId.StartsWith("CAT_LLRoot")) 
								{
									group.GroupType = CDRFilterCodeGroupType.LicenseLicCate;
								}
								else if (nodeId.StartsWith("CAT_IRRoot"))
								{
									group.GroupType = CDRFilterCodeGroupType.InspType_InspRes;
								}
								else if (nodeId.StartsWith("CAT_RRRoot"))
								{
									group.GroupType = CDRFilterCodeGroupType.RevType_RevRes;
								}
							
								// The group type is set only in ADD mode, from the root id. A root
								// id that matches none of the three leaves the type held by the
								// cleared group.
								result = group.Add();

								// The root id goes to CloseModalView together with LoadChildren.
								// Afterward the shared group is cleared for its next use.
								if (result.IsSuccess)
								{
									//Close up the model window
									result = CloseModalView("LoadChildren", nodeId);								
									//Clear up the text boxes.
									group.Clear();
								}
							}
							else//duplicate data.
							{
								// When the lookup did not succeed but reported no data, no message
								// is shown and the failed result is returned.
								if (!result.IsNoDataFound)
								{
									SetValidationMessage ("ebGroupName", "Duplicate group name found.");
								}
							}
						}
						else if (currentMode.ToUpper() == "UPDATE")
						{
							//The only reason to modified is that it has no duplicate data
							//or duplicate key.
							if (result.IsSuccess)
							{
								//No duplicate found, update the record.
								if (result.IsNoDataFound || (!result.IsNoDataFound && saveGroup.FilterGroupKey == group.FilterGroupKey))
								{
									// Reached when the name is free or belongs to the same group.
									// For example, renaming group 7 to a name held only by group 7
									// passes, while a name held by group 9 sets the duplicate
									// message instead.
									result = group.Update();
									
									if (result.IsSuccess)
									{
										//Close up the model window
										result = CloseModalView("LoadChildren", nodeId);								
										//Clear up the text boxes.
										group.Clear();
									}
								}
								//Duplicate data.
								else
								{
									SetValidationMessage ("ebGroupName", "Duplicate group name found.");
								}
							}
							//Duplicate data.
							else
							{
								if (!result.IsNoDataFound)
								{
									SetValidationMessage ("ebGroupName", "Duplicate group name found.");
								}
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}

			return result;
		}

		#endregion		
		#region Setup Tree
	
		/// <summary>
		/// MakeTree
		/// </summary>
		public void MakeTree()
		{
			// Rebuilds the children of whichever node the tree reports as acted on. LoadChildren
			// decides from the id prefix what to add.
			try
			{
				// Get the current node
                TreeSelectionState selection = GetControlValue(m_treeId) as TreeSelectionState;
                if (selection != null)
				{
					string nodeId = selection.ActionNodeId.ToString ();
                    LoadChildren(nodeId);
				}
			}

			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
		}


		/// <summary>
		/// LoadChildren
		/// </summary>
		/// <param name="nodeId"></param>
		public void LoadChildren(string nodeId)
		{
			// CODE_ leaves and any other id fail both tests, so they get no children.
			if (nodeId.StartsWith ("CAT_"))
			{
				LoadCategoryNode(nodeId);
			}
			else if (nodeId.StartsWith ("GROUP_"))
			{
				LoadGroupNode (nodeId);
			}
		}
		#endregion
		#region LicTypeGroupLink Grid
		/// <summary>
		/// OnDeleteLicTypeGroupLink
		/// </summary>
		/// <returns></returns>
		public Result OnDeleteLicTypeGroupLink()
		{
			Result result = Result.Success ;

			try
			{
				// This is the collection LoadGrid filled for the selected group. If it is missing,
				// a critical result is returned before anything is deleted.
				ILicTypeGroupLinkCollection licTypeGroupLinkCollection = (ILicTypeGroupLinkCollection) CompList.GetByID (m_LicTypeGroupLinkColl);
				if (licTypeGroupLinkCollection == null)
				{
					return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not load Condition Type Collection from component list.");
				}

				// The group key comes from LoadGrid. If no CODE_ node has been opened since the
				// last CloseGrid, only a message is shown.
				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					// The state value is unboxed as int, matching the FilterGroupKey that LoadGrid
					// stored.
					int currentGroupKey = (int) GetStateValue(m_CurrentGroupKey);
					ILicTypeGroupLink licTypeGroupLink = (ILicTypeGroupLink) NewComponent("Welririx.CDR.BusinessLicense.LicTypeGroupLink", CurrentUser);;
					if (licTypeGroupLink != null)
					{
						// The grid is found by a control name containing grLicTypeGroupLink. A
						// missing grid, or one with no deleted keys, returns a critical result.
						GridState licTypeGroupLinkCollectionGS = (GridState)GetControlValueContaining ("grLicTypeGroupLink");
						if (licTypeGroupLinkCollectionGS == null || licTypeGroupLinkCollectionGS.DeletedKeys.Count == 0)
						{
							return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not find grid or grids deleted keys in control list");	
						}					
				
						// Each deleted key is a license type key. Once a load or delete fails, the
						// remaining keys are skipped, but the collection is still reloaded below.
						foreach (object obj in licTypeGroupLinkCollectionGS.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								licTypeGroupLink = (ILicTypeGroupLink) NewComponent("Welririx.CDR.BusinessLicense.LicTypeGroupLink", CurrentUser);;
								// A link is identified by the group key plus the license type key.
								// For example, group 7 with key 12 loads the link between them,
								// which is then deleted.
								licTypeGroupLink.FilterGroup.FilterGroupKey = currentGroupKey;
								licTypeGroupLink.LicenseType.LicenseTypeKey = Converter.CastToInt(obj);
								result = licTypeGroupLink.LoadByKey ();
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = licTypeGroupLink.Delete ();
									if (result.IsSuccess)
									{
										// Removing by primary key keeps the in-memory collection
										// matching the database until the reload below replaces
										// it.
										licTypeGroupLinkCollection.RemoveByKey (licTypeGroupLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									// The missing link is reported, and the loop goes on with the
									// next deleted key only if the result counts as success.
									OpenMessageBox ("Cannot load selected link");
								}
							}
						}
						// The reload filters by FilterGroup key rather than by name as LoadGrid
						// does. After it, the grid state is refreshed.
						licTypeGroupLinkCollection.Clear();
						licTypeGroupLinkCollection.FilterGroup = currentGroupKey;
						result += licTypeGroupLinkCollection.Load();
						licTypeGroupLinkCollectionGS.Refresh (true);
					}
                }
                else
                {
                    OpenMessageBox("Cannot find selected group key");
                }
			}
			catch (Exception ex)
			{
				OpenErrorBox (ex);
			}
			return result;
		}

		/// <summary>
		/// AddLicTypeGroupLinkGridRow
		/// </summary>
		/// <param name="grid"></param>
		/// <returns></returns>
		private Result AddLicTypeGroupLinkGridRow (GridState grid)
		{
			Result result = Result.Success ;
			// isInsert records whether an add was attempted, so the collection is reloaded only
			// when at least one link went to Add.
			bool isInsert = false;

			try
			{
				//////////
				//bindingname
				//////////
				string gridName = GetGridName ("grLicTypeGroupLink");
				// Validation messages address a grid column as the grid's full control key, then
				// !, then the column id. GetGridName gives an empty string when no key matches.
				string sLicenseType = gridName + "!" + "gcLicType";

				ILicTypeGroupLinkCollection licTypeGroupLinkCollection = (ILicTypeGroupLinkCollection) CompList.GetByID (m_LicTypeGroupLinkColl);
				if (licTypeGroupLinkCollection == null)
				{
					return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not load Condition Type Collection from component list.");
				}

				// As in the delete handlers, the group key saved by LoadGrid must be present, or
				// only a message is shown.
				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int currentGroupKey = (int) GetStateValue(m_CurrentGroupKey);
					ILicTypeGroupLink licTypeGroupLink = (ILicTypeGroupLink) NewComponent("Welririx.CDR.BusinessLicense.LicTypeGroupLink", CurrentUser);;
					if (licTypeGroupLink != null)
					{
						GridState licTypeGroupLinkGS = (GridState)GetControlValueContaining ("grLicTypeGroupLink");
						// With no added rows there is nothing to save, so a critical result is
						// returned.
						if (licTypeGroupLinkGS == null || licTypeGroupLinkGS.AddedRows.Count == 0)
						{
							return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not find grid or grids added rows in control list");
						}					
				
						// Rows are processed in order until one fails. Every later row is skipped.
						foreach (GridState.GridRow row in licTypeGroupLinkGS.AddedRows)
						{
							if (result.IsSuccess)
							{							
								// A new link component is made for each row, so values from an
								// earlier row are not carried over.
								licTypeGroupLink = (ILicTypeGroupLink) NewComponent("Welririx.CDR.BusinessLicense.LicTypeGroupLink", CurrentUser);;
								foreach (GridState.GridCell cell in row.Cells)
								{
									string bindname = cell.Column.Bind;
									// Only a cell bound to a path ending in .LicenseType is used.
									// Other cells in the row are ignored.
									if (bindname.EndsWith (".LicenseType"))
									{
										ILicenseType licenseType = (ILicenseType) NewComponent("Welririx.CDR.BusinessLicense.LicenseType", CurrentUser);;
										licenseType.LicenseType = (string) cell.Value;
										// The entered license type must exist. LoadByID runs with
										// the entered text as the id, and failure puts Invalid
										// application type on the column.
										result = licenseType.LoadByID();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool duplicate = false;
											foreach (ILicTypeGroupLink licTypeGroupLinkTemp in licTypeGroupLinkCollection)
											{
												// The comparison ignores case and surrounding
												// spaces, so retail entered against an existing
												// RETAIL with a trailing space counts as a
												// duplicate.
												if (licTypeGroupLinkTemp.LicenseType.LicenseType.ToUpper().Trim() == ((string) cell.Value).ToUpper().Trim())
												{
													duplicate = true;
												}
											}
											if (!duplicate)
											{
												licTypeGroupLink.FilterGroup.FilterGroupKey = currentGroupKey;
												licTypeGroupLink.LicenseType.LicenseType = (string) cell.Value;
												result = licTypeGroupLink.Add ();
												isInsert = true;
											}
											else
											{
												// A duplicate is flagged on the column, and the row
												// is not added. The loop continues because the
												// result is still the successful type lookup.
												SetValidationMessage(sLicenseType, "Duplicate found.");
											}
										}
										else
										{
											SetValidationMessage(sLicenseType, "Invalid application type.");
										}
									}
								}
							}
						}

						// The reload replaces the collection with the links the database holds for
						// this group.
						if (isInsert)
						{								
							licTypeGroupLinkCollection.Clear();
							licTypeGroupLinkCollection.FilterGroup = currentGroupKey;
							result += licTypeGroupLinkCollection.Load();
							licTypeGroupLinkGS.Refresh (true);
						}
					}
				}
                else
                {
                    OpenMessageBox("Cannot find selected group key");
                }
			}
			catch (Exception ex)
			{
				OpenErrorBox (ex);
			}
			return result;
		}
		#endregion
		#region LicenseCategoryGroupLink Grid
		/// <summary>
		/// OnDeleteLicenseCategoryGroupLink
		/// </summary>
		/// <returns></returns>
		public Result OnDeleteLicenseCategoryGroupLink()
		{
			Result result = Result.Success ;

			try
			{
				ILicenseCategoryGroupLinkCollection licenseCategoryGroupLinkCollection = (ILicenseCategoryGroupLinkCollection) CompList.GetByID (m_LicenseCategoryGroupLinkColl);
				if (licenseCategoryGroupLinkCollection == null)
				{
					return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int currentGroupKey = (int) GetStateValue(m_CurrentGroupKey);
					ILicenseCategoryGroupLink licenseCategoryGroupLink = (ILicenseCategoryGroupLink) NewComponent("Welririx.CDR.BusinessLicense.LicenseCategoryGroupLink", CurrentUser);
					if (licenseCategoryGroupLink != null)
					{
						GridState licenseCategoryGroupLinkCollectionGS = (GridState)GetControlValueContaining ("grLicenseCategoryGroupLink");
						// As for license types, a missing grid or an empty DeletedKeys list
						// returns a critical result.
						if (licenseCategoryGroupLinkCollectionGS == null || licenseCategoryGroupLinkCollectionGS.DeletedKeys.Count == 0)
						{
							return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not find grid or grids deleted keys in control list");	
						}					
				
						foreach (object obj in licenseCategoryGroupLinkCollectionGS.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								licenseCategoryGroupLink = (ILicenseCategoryGroupLink) NewComponent("Welririx.CDR.BusinessLicense.LicenseCategoryGroupLink", CurrentUser);;
								licenseCategoryGroupLink.FilterGroup.FilterGroupKey = currentGroupKey;
								// Category links are keyed by the group key plus the category code
								// string, so the deleted key is converted to a string rather than
								// to an int.
								licenseCategoryGroupLink.LicenseCategory.Code = Converter.CastToString(obj);
								result = licenseCategoryGroupLink.LoadByKey ();
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = licenseCategoryGroupLink.Delete ();
									if (result.IsSuccess)
									{
										licenseCategoryGroupLinkCollection.RemoveByKey (licenseCategoryGroupLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									OpenMessageBox ("Cannot load selected link");
								}
							}
						}
						// The collection is reloaded and the grid refreshed even when an earlier
						// delete failed.
						licenseCategoryGroupLinkCollection.Clear();
						licenseCategoryGroupLinkCollection.FilterGroup = currentGroupKey;
						result += licenseCategoryGroupLinkCollection.Load();
						licenseCategoryGroupLinkCollectionGS.Refresh (true);
					}
                }
                else
                {
                    OpenMessageBox("Cannot find selected group key");
                }
			}
			catch (Exception ex)
			{
				OpenErrorBox (ex);
			}
			return result;
		}

		/// <summary>
		/// AddLicenseCategoryGroupLinkGridRow
		/// </summary>
		/// <param name="grid"></param>
		/// <returns></returns>
		private Result AddLicenseCategoryGroupLinkGridRow (GridState grid)
		{

			Result result = Result.Success ;
			bool isInsert = false;

			try
			{
				//////////
				//bindingname
				//////////
				string gridName = GetGridName ("grLicenseCategoryGroupLink");
				string sCode = gridName + "!" + "gcLicenseCategory";

				ILicenseCategoryGroupLinkCollection licenseCategoryGroupLinkCollection = (ILicenseCategoryGroupLinkCollection) CompList.GetByID (m_LicenseCategoryGroupLinkColl);
				if (licenseCategoryGroupLinkCollection == null)
				{
					return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int currentGroupKey = (int) GetStateValue(m_CurrentGroupKey);
					ILicenseCategoryGroupLink licenseCategoryGroupLink = (ILicenseCategoryGroupLink) NewComponent("Welririx.CDR.BusinessLicense.LicenseCategoryGroupLink", CurrentUser);
					if (licenseCategoryGroupLink != null)
					{
						GridState licenseCategoryGroupLinkGS = (GridState)GetControlValueContaining ("grLicenseCategoryGroupLink");
						if (licenseCategoryGroupLinkGS == null || licenseCategoryGroupLinkGS.AddedRows.Count == 0)
						{
							return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not find grid or grids added rows in control list");
						}					
				
						foreach (GridState.GridRow row in licenseCategoryGroupLinkGS.AddedRows)
						{
							if (result.IsSuccess)
							{							
								licenseCategoryGroupLink = (ILicenseCategoryGroupLink) NewComponent("Welririx.CDR.BusinessLicense.LicenseCategoryGroupLink", CurrentUser);;
								foreach (GridState.GridCell cell in row.Cells)
								{
									string bindname = cell.Column.Bind;
									// Any bind ending in Code is taken as the category code cell.
									if (bindname.EndsWith ("Code"))
									{
										ILicenseCategory licenseCategory = (ILicenseCategory) NewComponent("Welririx.CDR.BusinessLicense.LicenseCategory", CurrentUser);;
										licenseCategory.Code = (string) cell.Value;
										// Categories are checked with LoadByKey on the code. An
										// unknown code puts Invalid work type on the column.
										result = licenseCategory.LoadByKey();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool duplicate = false;
											foreach (ILicenseCategoryGroupLink licenseCategoryGroupLinkTemp in licenseCategoryGroupLinkCollection)
											{
												// Same duplicate test, ignoring case and surrounding
												// spaces, as for license types.
												if (licenseCategoryGroupLinkTemp.LicenseCategory.Code.ToUpper().Trim() == ((string) cell.Value).ToUpper().Trim())
												{
													duplicate = true;
												}
											}
											if (!duplicate)
											{
												licenseCategoryGroupLink.FilterGroup.FilterGroupKey = currentGroupKey;
												licenseCategoryGroupLink.LicenseCategory.Code = (string) cell.Value;
												result = licenseCategoryGroupLink.Add ();
												isInsert = true;
											}
											else
											{
												SetValidationMessage(sCode, "Duplicate found.");
											}
										}
										else
										{
											SetValidationMessage(sCode, "Invalid work type.");
										}
									}
								}
							}
						}

						if (isInsert)
						{								
							licenseCategoryGroupLinkCollection.Clear();
							licenseCategoryGroupLinkCollection.FilterGroup = currentGroupKey;
							result += licenseCategoryGroupLinkCollection.Load();
							licenseCategoryGroupLinkGS.Refresh (true);
						}
					}
				}
                else
                {
                    OpenMessageBox("Cannot find selected group key");
                }
			}
			catch (Exception ex)
			{
				OpenErrorBox (ex);
			}
			return result;
		}
		#endregion
		#region InspectionTypeGroupLink Grid
		#region Popup
		/// <summary>
		/// OnInspectionTypePopup
		/// </summary>
		/// <returns></returns>
		public Result OnInspectionTypePopup()
		{
			Result result = Result.Success;
			
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			// The inspection type popup is opened with true and the Multiple search condition
			// type. The source control id is saved in session as for the result popups.
			result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseInspectionTypePopupApplet", new EventDelegate(OnInspectionTypePopupClosed), true, (int)ReviewPromptSearchConditionType.Multiple);
			
			return result;
		}
        
		/// <summary>
		/// OnInspectionTypePopupClosed
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public Result OnInspectionTypePopupClosed(params object[] info)
		{
			Result result = Result.Success;
            
			if (info != null && info.Length > 0)
			{
				// A GridState with at least one selected row is passed straight to
				// AddInspectionTypeGroupLinkGridRow. Any other return adds nothing.
				if ((info[0] is GridState) == true)
				{
					GridState gs = info[0] as GridState;
					if (gs.SelectedRows.Count > 0)
					{
						result = AddInspectionTypeGroupLinkGridRow (gs);
					}					
				}
			}
			return result;
		}

		#endregion		
		/// <summary>
		/// OnDeleteInspectionTypeGroupLink
		/// </summary>
		/// <returns></returns>
		public Result OnDeleteInspectionTypeGroupLink()
		{
			Result result = Result.Success ;

			try
			{
				IInspectionTypeGroupLinkCollection inspectionTypeGroupLinkCollection = (IInspectionTypeGroupLinkCollection) CompList.GetByID (m_InspectionTypeGroupLinkColl);
				if (inspectionTypeGroupLinkCollection == null)
				{
					return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int currentGroupKey = (int) GetStateValue(m_CurrentGroupKey);
					IInspectionTypeGroupLink inspectionTypeGroupLink = (IInspectionTypeGroupLink) NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeGroupLink", CurrentUser);;
					if (inspectionTypeGroupLink != null)
					{
						GridState inspectionTypeGroupLinkCollectionGS = (GridState)GetControlValueContaining ("grInspectionTypeGroupLink");
						if (inspectionTypeGroupLinkCollectionGS == null || inspectionTypeGroupLinkCollectionGS.DeletedKeys.Count == 0)
						{
							return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not find grid or grids deleted keys in control list");	
						}					
				
						foreach (object obj in inspectionTypeGroupLinkCollectionGS.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								inspectionTypeGroupLink = (IInspectionTypeGroupLink) NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeGroupLink", CurrentUser);;
								inspectionTypeGroupLink.FilterGroup.FilterGroupKey = currentGroupKey;
								// Inspection type links use an int key, like license types.
								inspectionTypeGroupLink.InspectionType.InspectionTypeKey = Converter.CastToInt(obj);
								result = inspectionTypeGroupLink.LoadByKey ();
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = inspectionTypeGroupLink.Delete ();
									if (result.IsSuccess)
									{
										inspectionTypeGroupLinkCollection.RemoveByKey (inspectionTypeGroupLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									OpenMessageBox ("Cannot load selected link");
								}
							}
						}
						// The reload by FilterGroup key runs after the loop, whether or not every
						// delete succeeded.
						inspectionTypeGroupLinkCollection.Clear();
						inspectionTypeGroupLinkCollection.FilterGroup = currentGroupKey;
						result += inspectionTypeGroupLinkCollection.Load();
						inspectionTypeGroupLinkCollectionGS.Refresh (true);
					}
                }
                else
                {
                    OpenMessageBox("Cannot find selected group key");
                }
			}
			catch (Exception ex)
			{
				OpenErrorBox (ex);
			}
			return result;
		}

		/// <summary>
		/// AddInspectionTypeGroupLinkGridRow
		/// </summary>
		/// <param name="grid"></param>
		/// <returns></returns>
		private Result AddInspectionTypeGroupLinkGridRow (GridState grid)
		{
			Result result = Result.Success ;

			try
			{
				//////////
				//bindingname
				//////////
				string gridName = GetGridName ("grInspectionTypeGroupLink");
				string sInspectionType = gridName + "!" + "gcInspectionType";

				IInspectionTypeGroupLinkCollection inspectionTypeGroupLinkCollection = (IInspectionTypeGroupLinkCollection) CompList.GetByID (m_InspectionTypeGroupLinkColl);
				if (inspectionTypeGroupLinkCollection == null)
				{
					return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int currentGroupKey = (int) GetStateValue(m_CurrentGroupKey);
					IInspectionTypeGroupLink inspectionTypeGroupLink = (IInspectionTypeGroupLink) NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeGroupLink", CurrentUser);;
					if (inspectionTypeGroupLink != null)
					{
						GridState inspectionTypeGroupLinkGS = (GridState)GetControlValueContaining ("grInspectionTypeGroupLink");
						// Only the grid's presence is checked here. The rows come from the grid
						// argument, which is either the popup's returned grid or the one
						// AddGridRows received.
						if (inspectionTypeGroupLinkGS == null)
						{
							return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not find grid");
						}					
				
						// SelectedRows is read rather than AddedRows, so an empty selection adds
						// nothing but still leads to the reload below.
						foreach (GridState.GridRow row in grid.SelectedRows)
						{
							if (result.IsSuccess)
							{							
								inspectionTypeGroupLink = (IInspectionTypeGroupLink) NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeGroupLink", CurrentUser);;
								foreach (GridState.GridCell cell in row.Cells)
								{
									string bindname = cell.Column.Bind;
									// The key comes from the cell bound to a path ending in
									// InspectionTypeKey. It must load as an existing inspection
									// type.
									if (bindname.EndsWith ("InspectionTypeKey"))
									{
										IInspectionType inspType = (IInspectionType) NewComponent("Welririx.CDR.BusinessLicense.InspectionType", CurrentUser);;
										inspType.InspectionTypeKey = Converter.CastToInt(cell.Value);
										result = inspType.LoadByKey();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool duplicate = false;
											foreach (IInspectionTypeGroupLink inspTypegroupLinkTemp in inspectionTypeGroupLinkCollection)
											{
												// Duplicates are matched on the integer key. Both a
												// duplicate and an unknown type are reported with a
												// message box, not a column validation message.
												if (inspTypegroupLinkTemp.InspectionType.InspectionTypeKey == inspType.InspectionTypeKey)
												{
													duplicate = true;
												}
											}
											if (!duplicate)
											{
												inspectionTypeGroupLink.FilterGroup.FilterGroupKey = currentGroupKey;
												inspectionTypeGroupLink.InspectionType.InspectionTypeKey = inspType.InspectionTypeKey;
												result = inspectionTypeGroupLink.Add ();
											}
											else
											{
												OpenMessageBox("Duplicate found.");
											}
										}
										else
										{
											OpenMessageBox("Invalid Inspection type.");
										}
									}
								}
							}
						}

						// There is no isInsert flag here, so the collection is reloaded and the
						// grid refreshed after every call.
						inspectionTypeGroupLinkCollection.Clear();
						inspectionTypeGroupLinkCollection.FilterGroup = currentGroupKey;
						result += inspectionTypeGroupLinkCollection.Load();
						inspectionTypeGroupLinkGS.Refresh (true);
					}
				}
                else
                {
                    OpenMessageBox("Cannot find selected group key");
                }
			}
			catch (Exception ex)
			{
				OpenErrorBox (ex);
			}
			return result;
		}
		#endregion
		#region InspectionResultGroupLink Grid
		/// <summary>
		/// OnDeleteInspectionResultGroupLink
		/// </summary>
		/// <returns></returns>
		public Result OnDeleteInspectionResultGroupLink()
		{
			Result result = Result.Success ;

			try
			{
				IInspectionResultGroupLinkCollection inspectionResultGroupLinkCollection = (IInspectionResultGroupLinkCollection) CompList.GetByID (m_InspectionResultGroupLinkColl);
				if (inspectionResultGroupLinkCollection == null)
				{
					return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int currentGroupKey = (int) GetStateValue(m_CurrentGroupKey);
					IInspectionResultGroupLink inspectionResultGroupLink = (IInspectionResultGroupLink) NewComponent("Welririx.CDR.BusinessLicense.InspectionResultGroupLink", CurrentUser);;
					if (inspectionResultGroupLink != null)
					{
						GridState inspectionResultGroupLinkCollectionGS = (GridState)GetControlValueContaining ("grInspectionResultGroupLink");
						if (inspectionResultGroupLinkCollectionGS == null || inspectionResultGroupLinkCollectionGS.DeletedKeys.Count == 0)
						{
							return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not find grid or grids deleted keys in control list");	
						}					
				
						foreach (object obj in inspectionResultGroupLinkCollectionGS.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								inspectionResultGroupLink = (IInspectionResultGroupLink) NewComponent("Welririx.CDR.BusinessLicense.InspectionResultGroupLink", CurrentUser);;
								inspectionResultGroupLink.FilterGroup.FilterGroupKey = currentGroupKey;
								// Inspection result links key on the result code string.
								inspectionResultGroupLink.InspectionResult.Code = Converter.CastToString(obj);
								result = inspectionResultGroupLink.LoadByKey ();
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = inspectionResultGroupLink.Delete ();
									if (result.IsSuccess)
									{
										inspectionResultGroupLinkCollection.RemoveByKey (inspectionResultGroupLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									OpenMessageBox ("Cannot load selected link");
								}
							}
						}
						inspectionResultGroupLinkCollection.Clear();
						inspectionResultGroupLinkCollection.FilterGroup = currentGroupKey;
						// As in the other delete handlers, the combined result includes the
						// reload.
						result += inspectionResultGroupLinkCollection.Load();
						inspectionResultGroupLinkCollectionGS.Refresh (true);
					}
                }
                else
                {
                    OpenMessageBox("Cannot find selected group key");
                }
			}
			catch (Exception ex)
			{
				OpenErrorBox (ex);
			}
			return result;
		}

		/// <summary>
		/// AddInspectionResultGroupLinkGridRow
		/// </summary>
		/// <param name="grid"></param>
		/// <returns></returns>
		private Result AddInspectionResultGroupLinkGridRow (GridState grid)
		{
			Result result = Result.Success ;
			bool isInsert = false;

			try
			{
				//////////
				//bindingname
				//////////
				string gridName = GetGridName ("grInspectionResultGroupLink");
				string sCode = gridName + "!" + "gcInspectionResult";

				IInspectionResultGroupLinkCollection inspectionResultGroupLinkCollection = (IInspectionResultGroupLinkCollection) CompList.GetByID (m_InspectionResultGroupLinkColl);
				if (inspectionResultGroupLinkCollection == null)
				{
					return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int currentGroupKey = (int) GetStateValue(m_CurrentGroupKey);
					IInspectionResultGroupLink inspectionResultGroupLink = (IInspectionResultGroupLink) NewComponent("Welririx.CDR.BusinessLicense.InspectionResultGroupLink", CurrentUser);;
					if (inspectionResultGroupLink != null)
					{
						GridState inspectionResultGroupLinkGS = (GridState)GetControlValueContaining ("grInspectionResultGroupLink");
						if (inspectionResultGroupLinkGS == null || inspectionResultGroupLinkGS.AddedRows.Count == 0)
						{
							return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not find grid or grids added rows in control list");
						}					
				
						foreach (GridState.GridRow row in inspectionResultGroupLinkGS.AddedRows)
						{
							if (result.IsSuccess)
							{							
								inspectionResultGroupLink = (IInspectionResultGroupLink) NewComponent("Welririx.CDR.BusinessLicense.InspectionResultGroupLink", CurrentUser);;
								foreach (GridState.GridCell cell in row.Cells)
								{
									string bindname = cell.Column.Bind;
									// Any bind ending in Result.Code is taken as the result code
									// cell. The code must load as an existing inspection result.
									if (bindname.EndsWith ("Result.Code"))
									{
										IInspectionResult inspectionResult = (IInspectionResult) NewComponent("Welririx.CDR.BusinessLicense.InspectionResult", CurrentUser);;
										inspectionResult.Code = (string) cell.Value;
										result = inspectionResult.LoadByKey();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool duplicate = false;
											foreach (IInspectionResultGroupLink existingLink in inspectionResultGroupLinkCollection)
											{
												// Duplicates are matched ignoring case and
												// surrounding spaces, against the links loaded
												// before this call.
												if (existingLink.InspectionResult.Code.ToUpper().Trim() == ((string) cell.Value).ToUpper().Trim())
												{
													duplicate = true;
												}
											}
											if (!duplicate)
											{
												inspectionResultGroupLink.FilterGroup.FilterGroupKey = currentGroupKey;
												inspectionResultGroupLink.InspectionResult.Code = (string) cell.Value;
												result = inspectionResultGroupLink.Add ();
												isInsert = true;
											}
											else
											{
												SetValidationMessage(sCode, "Duplicate found.");
											}
										}
										else
										{
											SetValidationMessage(sCode, "Invalid inspection result.");
										}
									}
								}
							}
						}

						if (isInsert)
						{								
							inspectionResultGroupLinkCollection.Clear();
							inspectionResultGroupLinkCollection.FilterGroup = currentGroupKey;
							result += inspectionResultGroupLinkCollection.Load();
							inspectionResultGroupLinkGS.Refresh (true);
						}
					}
				}
                else
                {
                    OpenMessageBox("Cannot find selected group key");
                }
			}
			catch (Exception ex)
			{
				OpenErrorBox (ex);
			}
			return result;
		}
		#endregion
		#region ReviewTypeGroupLink Grid
		#region Popup
		/// <summary>
		/// OnReviewTypePopup
		/// </summary>
		/// <returns></returns>
		public Result OnReviewTypePopup()
		{
			Result result = Result.Success;
			
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			// Same popup flow as OnInspectionTypePopup, using the review type popup applet and
			// OnReviewTypePopupClosed as the callback.
			result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseReviewTypePopupApplet", new EventDelegate(OnReviewTypePopupClosed), true, (int)ReviewPromptSearchConditionType.Multiple);
			
			return result;
		}
        
		/// <summary>
		/// OnReviewTypePopupClosed
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public Result OnReviewTypePopupClosed(params object[] info)
		{
			Result result = Result.Success;
            
			if (info != null && info.Length > 0)
			{
				// Only a returned GridState with selected rows reaches
				// AddReviewTypeGroupLinkGridRow.
				if ((info[0] is GridState) == true)
				{
					GridState gs = info[0] as GridState;
					if (gs.SelectedRows.Count > 0)
					{
						result = AddReviewTypeGroupLinkGridRow (gs);
					}					
				}
			}
			return result;
		}

		#endregion		
		/// <summary>
		/// OnDeleteReviewTypeGroupLink
		/// </summary>
		/// <returns></returns>
		public Result OnDeleteReviewTypeGroupLink()
		{
			Result result = Result.Success ;

			try
			{
				IReviewTypeGroupLinkCollection reviewTypeGroupLinkCollection = (IReviewTypeGroupLinkCollection) CompList.GetByID (m_ReviewTypeGroupLinkColl);
				if (reviewTypeGroupLinkCollection == null)
				{
					return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int currentGroupKey = (int) GetStateValue(m_CurrentGroupKey);
					IReviewTypeGroupLink reviewTypeGroupLink = (IReviewTypeGroupLink) NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeGroupLink", CurrentUser);;
					if (reviewTypeGroupLink != null)
					{
						GridState reviewTypeGroupLinkCollectionGS = (GridState)GetControlValueContaining ("grReviewTypeGroupLink");
						if (reviewTypeGroupLinkCollectionGS == null || reviewTypeGroupLinkCollectionGS.DeletedKeys.Count == 0)
						{
							return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not find grid or grids deleted keys in control list");	
						}					
				
						foreach (object obj in reviewTypeGroupLinkCollectionGS.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								reviewTypeGroupLink = (IReviewTypeGroupLink) NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeGroupLink", CurrentUser);;
								reviewTypeGroupLink.FilterGroup.FilterGroupKey = currentGroupKey;
								// Review type links key on an int review type key.
								reviewTypeGroupLink.ReviewType.ReviewTypeKey = Converter.CastToInt(obj);
								result = reviewTypeGroupLink.LoadByKey ();
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = reviewTypeGroupLink.Delete ();
									if (result.IsSuccess)
									{
										reviewTypeGroupLinkCollection.RemoveByKey (reviewTypeGroupLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									OpenMessageBox ("Cannot load selected link");
								}
							}
						}
						// The reload runs whatever happened to the individual deletes.
						reviewTypeGroupLinkCollection.Clear();
						reviewTypeGroupLinkCollection.FilterGroup = currentGroupKey;
						result += reviewTypeGroupLinkCollection.Load();
						reviewTypeGroupLinkCollectionGS.Refresh (true);
					}
                }
                else
                {
                    OpenMessageBox("Cannot find selected group key");
                }
			}
			catch (Exception ex)
			{
				OpenErrorBox (ex);
			}
			return result;
		}

		/// <summary>
		/// AddReviewTypeGroupLinkGridRow
		/// </summary>
		/// <param name="grid"></param>
		/// <returns></returns>
		private Result AddReviewTypeGroupLinkGridRow (GridState grid)
		{
			Result result = Result.Success ;

			try
			{
				//////////
				//bindingname
				//////////
				string gridName = GetGridName ("grReviewTypeGroupLink");
				string sReviewType = gridName + "!" + "gcReviewType";

				IReviewTypeGroupLinkCollection reviewTypeGroupLinkCollection = (IReviewTypeGroupLinkCollection) CompList.GetByID (m_ReviewTypeGroupLinkColl);
				if (reviewTypeGroupLinkCollection == null)
				{
					return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int currentGroupKey = (int) GetStateValue(m_CurrentGroupKey);
					IReviewTypeGroupLink reviewTypeGroupLink = (IReviewTypeGroupLink) NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeGroupLink", CurrentUser);;
					if (reviewTypeGroupLink != null)
					{
						GridState reviewTypeGroupLinkGS = (GridState)GetControlValueContaining ("grReviewTypeGroupLink");
						if (reviewTypeGroupLinkGS == null)
						{
							return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not find grid");
						}					
				
						// As for inspection types, the rows come from the SelectedRows of the grid
						// argument.
						foreach (GridState.GridRow row in grid.SelectedRows)
						{
							if (result.IsSuccess)
							{							
								reviewTypeGroupLink = (IReviewTypeGroupLink) NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeGroupLink", CurrentUser);;
								foreach (GridState.GridCell cell in row.Cells)
								{
									string bindname = cell.Column.Bind;
									if (bindname.EndsWith ("ReviewTypeKey"))
									{
										IReviewType reviewType = (IReviewType) NewComponent("Welririx.CDR.BusinessLicense.ReviewType", CurrentUser);;
										reviewType.ReviewTypeKey = Converter.CastToInt(cell.Value);
										result = reviewType.LoadByKey();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool duplicate = false;
											foreach (IReviewTypeGroupLink reviewTypegroupLinkTemp in reviewTypeGroupLinkCollection)
											{
												// Duplicates are matched on the integer review type
												// key. Both rejections use message boxes.
												if (reviewTypegroupLinkTemp.ReviewType.ReviewTypeKey == reviewType.ReviewTypeKey)
												{
													duplicate = true;
												}
											}
											if (!duplicate)
											{
												reviewTypeGroupLink.FilterGroup.FilterGroupKey = currentGroupKey;
												reviewTypeGroupLink.ReviewType.ReviewTypeKey = reviewType.ReviewTypeKey;
												result = reviewTypeGroupLink.Add ();
											}
											else
											{
												OpenMessageBox("Duplicate found.");
											}
										}
										else
										{
											OpenMessageBox("Invalid review type.");
										}
									}
								}
							}
						}

						// Reloaded after every call, with or without an insert.
						reviewTypeGroupLinkCollection.Clear();
						reviewTypeGroupLinkCollection.FilterGroup = currentGroupKey;
						result += reviewTypeGroupLinkCollection.Load();
						reviewTypeGroupLinkGS.Refresh (true);
					}
				}
                else
                {
                    OpenMessageBox("Cannot find selected group key");
                }
			}
			catch (Exception ex)
			{
				OpenErrorBox (ex);
			}
			return result;
		}
		#endregion
		#region ReviewResultGroupLink Grid
		/// <summary>
		/// OnDeleteReviewResultGroupLink
		/// </summary>
		/// <returns></returns>
		public Result OnDeleteReviewResultGroupLink()
		{
			Result result = Result.Success ;

			try
			{
				IReviewResultGroupLinkCollection reviewResultGroupLinkCollection = (IReviewResultGroupLinkCollection) CompList.GetByID (m_ReviewResultGroupLinkColl);
				if (reviewResultGroupLinkCollection == null)
				{
					return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int currentGroupKey = (int) GetStateValue(m_CurrentGroupKey);
					IReviewResultGroupLink reviewResultGroupLink = (IReviewResultGroupLink) NewComponent("Welririx.CDR.BusinessLicense.ReviewResultGroupLink", CurrentUser);;
					if (reviewResultGroupLink != null)
					{
						GridState reviewResultGroupLinkCollectionGS = (GridState)GetControlValueContaining ("grReviewResultGroupLink");
						if (reviewResultGroupLinkCollectionGS == null || reviewResultGroupLinkCollectionGS.DeletedKeys.Count == 0)
						{
							return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not find grid or grids deleted keys in control list");	
						}					
				
						foreach (object obj in reviewResultGroupLinkCollectionGS.DeletedKeys)
						{
							if (result.IsSuccess)
							{
								reviewResultGroupLink = (IReviewResultGroupLink) NewComponent("Welririx.CDR.BusinessLicense.ReviewResultGroupLink", CurrentUser);;
								reviewResultGroupLink.FilterGroup.FilterGroupKey = currentGroupKey;
								// Review result links key on the result code string.
								reviewResultGroupLink.ReviewResult.Code = Converter.CastToString(obj);
								result = reviewResultGroupLink.LoadByKey ();
								if (result.IsSuccess && !result.IsNoDataFound)
								{
									result = reviewResultGroupLink.Delete ();
									if (result.IsSuccess)
									{
										reviewResultGroupLinkCollection.RemoveByKey (reviewResultGroupLink.PrimaryKey);
									}
								}
								else if (result.IsNoDataFound)
								{
									OpenMessageBox ("Cannot load selected link");
								}
							}
						}
						reviewResultGroupLinkCollection.Clear();
						reviewResultGroupLinkCollection.FilterGroup = currentGroupKey;
						result += reviewResultGroupLinkCollection.Load();
						reviewResultGroupLinkCollectionGS.Refresh (true);
					}
                }
                else
                {
                    OpenMessageBox("Cannot find selected group key");
                }
			}
			catch (Exception ex)
			{
				OpenErrorBox (ex);
			}
			return result;
		}

		/// <summary>
		/// AddReviewResultGroupLinkGridRow
		/// </summary>
		/// <param name="grid"></param>
		/// <returns></returns>
		private Result AddReviewResultGroupLinkGridRow (GridState grid)
		{
			Result result = Result.Success ;
			bool isInsert = false;

			try
			{
				//////////
				//bindingname
				//////////
				string gridName = GetGridName ("grReviewResultGroupLink");
				string sCode = gridName + "!" + "gcReviewResult";

				IReviewResultGroupLinkCollection reviewResultGroupLinkCollection = (IReviewResultGroupLinkCollection) CompList.GetByID (m_ReviewResultGroupLinkColl);
				if (reviewResultGroupLinkCollection == null)
				{
					return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not load Condition Type Collection from component list.");
				}

				if (GetStateValue(m_CurrentGroupKey) != null)
				{
					int currentGroupKey = (int) GetStateValue(m_CurrentGroupKey);
					IReviewResultGroupLink reviewResultGroupLink = (IReviewResultGroupLink) NewComponent("Welririx.CDR.BusinessLicense.ReviewResultGroupLink", CurrentUser);;
					if (reviewResultGroupLink != null)
					{
						GridState reviewResultGroupLinkGS = (GridState)GetControlValueContaining ("grReviewResultGroupLink");
						if (reviewResultGroupLinkGS == null || reviewResultGroupLinkGS.AddedRows.Count == 0)
						{
							return new Result (ErrorCode.UnknownProblem, ResultSeverity.Critical, "Could not find grid or grids added rows in control list");
						}					
				
						foreach (GridState.GridRow row in reviewResultGroupLinkGS.AddedRows)
						{
							if (result.IsSuccess)
							{							
								reviewResultGroupLink = (IReviewResultGroupLink) NewComponent("Welririx.CDR.BusinessLicense.ReviewResultGroupLink", CurrentUser);;
								foreach (GridState.GridCell cell in row.Cells)
								{
									string bindname = cell.Column.Bind;
									// The cell bound to a path ending in Result.Code supplies the
									// code, which is checked with LoadByKey on a ReviewResult.
									if (bindname.EndsWith ("Result.Code"))
									{
										IReviewResult reviewResult = (IReviewResult) NewComponent("Welririx.CDR.BusinessLicense.ReviewResult", CurrentUser);;
										reviewResult.Code = (string) cell.Value;
										result = reviewResult.LoadByKey();
										if (result.IsSuccess && !result.IsNoDataFound)
										{
											bool duplicate = false;
											foreach (IReviewResultGroupLink existingLink in reviewResultGroupLinkCollection)
											{
												// Case and surrounding spaces are ignored, as in the
												// other code-based add routines.
												if (existingLink.ReviewResult.Code.ToUpper().Trim() == ((string) cell.Value).ToUpper().Trim())
												{
													duplicate = true;
												}
											}
											if (!duplicate)
											{
												reviewResultGroupLink.FilterGroup.FilterGroupKey = currentGroupKey;
												reviewResultGroupLink.ReviewResult.Code = (string) cell.Value;
												result = reviewResultGroupLink.Add ();
												isInsert = true;
											}
											else
											{
												SetValidationMessage(sCode, "Duplicate found.");
											}
										}
										else
										{
											SetValidationMessage(sCode, "Invalid review result.");
										}
									}
								}
							}
						}

						// The reload happens only after an insert, as in the other routines that
						// read AddedRows.
						if (isInsert)
						{								
							reviewResultGroupLinkCollection.Clear();
							reviewResultGroupLinkCollection.FilterGroup = currentGroupKey;
							result += reviewResultGroupLinkCollection.Load();
							reviewResultGroupLinkGS.Refresh (true);
						}
					}
				}
                else
                {
                    OpenMessageBox("Cannot find selected group key");
                }
			}
			catch (Exception ex)
			{
				OpenErrorBox (ex);
			}
			return result;
		}
		#endregion

		#endregion
		#endregion

		#region Private Routine Region
		#region Common
		/// <summary>
		/// When user closes the grids, we want to remove all the components associate with
		/// the grids.  There should not be a filtergroup current group key stored in
		/// state values.
		/// </summary>
		private void CloseGrid ()
		{
			// A ResultException from clearing state or swapping the view is ignored. Any other
			// exception reaches the caller, whose catch shows it in an error box.
			try
			{
				// Clear the State Values.
				this.ClearStateValue(m_CurrentGroupKey);

				// Clear the View
				SwapView("uccFilterCodeType", null);
			}

			catch (ResultException)
			{
			}
		}
		#endregion

		#region Tree Loading
		/// <summary>
		/// LoadCategoryNode
		/// </summary>
		/// <param name="nodeId"></param>
		/// <returns></returns>
		private Result LoadCategoryNode(string nodeId)
		{			
			Result result = Result.Success ;

			// The reset command for this node is sent before any group nodes are added, and it is
			// sent even if the load below fails.
			Page.AddCommand(new CmdResetNode (m_treeId, nodeId));
			
			try
			{
				// A fresh collection is used on each call, so groups from a previous expansion are
				// not carried over.
				IFilterGroupCollection filterGroupCollection = (IFilterGroupCollection)NewComponent("Welririx.CDR.BusinessLicense.FilterGroupCollection", CurrentUser);
				DBOperativeCollection filterGroupWhereColl = new DBOperativeCollection();
				if (filterGroupCollection != null)
				{
					// Strips the four-character CAT_ prefix: CAT_RRRoot gives RRRoot, which the
					// switch then matches in upper case.
					string categoryName = nodeId.Substring(4, nodeId.Length-4);
					string typeCategory = "";
					// typeCategory becomes the ¯ suffix of each group node id, which LoadGroupNode
					// reads to choose its two code leaves. An unrecognized root leaves it empty
					// and adds no type filter.
					switch (categoryName.ToUpper())
					{
						case "LLROOT":
							typeCategory = "¯LL";
							filterGroupWhereColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.LicenseLicCate));
							break;
						case "RRROOT":
							typeCategory = "¯RR";
							filterGroupWhereColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.RevType_RevRes));
							break;
						case "IRROOT":
							typeCategory = "¯IR";
							filterGroupWhereColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "FilterGroup.GroupType", ComparisonOperator.Equal, CDRFilterCodeGroupType.InspType_InspRes));
							break;						
					}
				
					DBOperativeCollection dboRelations = new DBOperativeCollection();
					dboRelations.Add (new IDOperativeByCommonID("CDR.BusinessLicense", "FilterGroup.Name"));

					// Groups load only for the matched type. A failed or empty load adds no group
					// nodes.
					result = filterGroupCollection.Load (null, filterGroupWhereColl, dboRelations);
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						//If the search succeeds and records are found, we want to populate
						//the tree control with the group names.
						foreach (IFilterGroup filterGroup in filterGroupCollection)
						{
							// A group flagged ShowAllCode is labelled with (ALL), as in Retail
							// (ALL), while the node id keeps the bare name, as in GROUP_Retail¯LL.
							string displayName = filterGroup.Name;
							if (filterGroup.ShowAllCode)
							{
								displayName += " (ALL)";
							}

							//Add all of the matched groups to the tree.
							TreeNodeWeb newNode = new TreeNodeWeb("GROUP_" + filterGroup.Name + typeCategory, displayName);
							newNode.IconUrl = "page";
						
							// Create the context menu for deleting the group
							MenuCommand menu1 = new MenuCommand("Delete " + filterGroup.Name, "OnDeleteGroup");
							// The Delete and Modify items raise OnDeleteGroup and OnModifyGroup.
							// Both parse this node's id to find the group.
							newNode.ContextMenu.Add(menu1);
							
							// Create the context menu for modifying the group
							MenuCommand menu2 = new MenuCommand("Modify " + filterGroup.Name, "OnModifyGroup");
							newNode.ContextMenu.Add(menu2);
						
							// Each group node is added under the root that was acted on.
							Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, newNode, true));
						}
					}
					else if (filterGroupCollection.Count <= 0)
					{
						// Reached when the load did not succeed with data and the collection is
						// empty, so the root is reported as having no more nodes.
						Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, nodeId));
					}
				}
			}

			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}

			return result ;
		}
		/// <summary>
		/// GetGridName
		/// </summary>
		/// <param name="sName"></param>
		/// <returns></returns>
		private string GetGridName(string sName)
		{
			// Returns the first control-value key, in enumeration order, that ends with sName, or
			// an empty string when none does. The add routines use the result to address a grid
			// column.
			string strResult = "";
			string strKey = "";
			IDictionaryEnumerator enumerator = VContext.ControlValues.GetEnumerator () ;
			if (enumerator != null )
			{
				while ( enumerator.MoveNext() )
				{
					strKey = enumerator.Key.ToString();
					// Matching on the suffix lets callers pass only the grid's own id, while the
					// returned key keeps whatever comes before it.
					if (strKey.EndsWith (sName))
					{
						strResult = strKey;
						break;
					}
				}
			}
			return strResult;
		}
		/// <summary>
		/// LoadGroupNode
		/// </summary>
		/// <param name="nodeId"></param>
		/// <returns></returns>
		private Result LoadGroupNode(string nodeId)
		{
			Result result = Result.Success ;

			// The group node is reset before its two code leaves are added again, in the same way
			// as LoadCategoryNode handles roots.
			Page.AddCommand(new CmdResetNode (m_treeId, nodeId));
			// The group name lies between GROUP_ and the first ¯, as in OnModifyGroup.
			string groupName = nodeId.Substring (6, nodeId.IndexOf ("¯") - 6);

			try
			{
				// The family suffix written by LoadCategoryNode picks the pair of leaves. Leaf ids
				// take the form CODE_<name>¯<kind><family>, which are the suffixes LoadGrid tests
				// with EndsWith.
				if (nodeId.EndsWith ("¯LL"))
				{
					TreeNodeWeb nodeLT = new TreeNodeWeb ("CODE_" + groupName + "¯LicenseTypeLL", "License Type");
					nodeLT.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, nodeLT, true));
					// Leaves have no children, so each one is marked with CmdNoMoreTreeNodes right
					// after it is added.
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, nodeLT.NodeId));
					TreeNodeWeb nodeLC = new TreeNodeWeb ("CODE_" + groupName + "¯LicenseCategoryLL", "License Category");
					nodeLC.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, nodeLC, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, nodeLC.NodeId));
				}
				else if (nodeId.EndsWith ("¯IR"))
				{
					TreeNodeWeb nodeIT = new TreeNodeWeb ("CODE_" + groupName + "¯InspectionTypeIR", "Inspection Type");
					nodeIT.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, nodeIT, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, nodeIT.NodeId));
					TreeNodeWeb nodeIR = new TreeNodeWeb ("CODE_" + groupName + "¯ResultIR", "Result");
					nodeIR.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, nodeIR, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, nodeIR.NodeId));
				}
				else if (nodeId.EndsWith ("¯RR"))
				{
					TreeNodeWeb nodeRT = new TreeNodeWeb ("CODE_" + groupName + "¯ReviewTypeRR", "Review Type");
					nodeRT.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, nodeRT, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, nodeRT.NodeId));
					TreeNodeWeb nodeRR = new TreeNodeWeb ("CODE_" + groupName + "¯ResultRR", "Result");
					nodeRR.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_treeId, nodeId, nodeRR, true));
					Page.AddCommand(new CmdNoMoreTreeNodes(m_treeId, nodeRR.NodeId));
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox (ex);
			}

			// The result stays success, because the tree commands here do not change it and any
			// exception goes to the error box.
			return result;
		}
		#endregion
		#endregion

	}
}
