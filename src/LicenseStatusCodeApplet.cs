/*
 * Manages the grid of business-license status codes on one web page, and keeps each code paired
 * with an access-control item so that it can be given permissions. SetDefaultValues registers a
 * status-code collection in CompList under the "StatusCode" key, InitialLoad loads it, and the
 * add, update and delete grid handlers all fetch it by that key. Each status code owns an access
 * item in the access group keyed by DUPLICATESTATUSNODEID. Every virtual group whose source group
 * is that node gets a copy of the item, and the copy's SourceId points back at the status code's
 * access item. Each grid path opens a transaction on the status code, changes the access item and
 * its copies, then commits or rolls back, and it handles only the first added, updated or deleted
 * row per call.
 */
using System;
using System.Collections;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.SystemParameters;
using Welririx.Core.UserAccess;
using Welririx.UI.Web.Controls;
using Welririx.Core.Navigation;
using Welririx.Core.Data;
using Welririx.Core.EventDef;
using Welririx.CDR.BusinessLicense;
using Welririx.Core.AccessControl;

namespace Welririx.CDR.BusinessLicense
{
	public class LicenseStatusCodeApplet : VisualApplet
	{
		#region Private Declarations
		/// <summary>
		/// Key of the access group that holds one access item per status code. It is also the
		/// SourceGroupKey used to find the virtual groups that hold copies of those items.
		/// </summary>
		private const int		DUPLICATESTATUSNODEID	= 5030;
		/// <summary>
		/// ID under which the status-code collection is stored in CompList. SetDefaultValues,
		/// GetMainBusObjPageCollection, the grid handlers and ValidateStatusCode all use this same
		/// key.
		/// </summary>
		private const string	m_STATUSCODECOL			= "StatusCode";
		/// <summary>
		/// Monikers passed to NewComponent to create status-code and access-control components.
		/// </summary>
		private const string	m_Moniker_StatusCode	= "Welririx.CDR.BusinessLicense.StatusCode";        
		private const string	m_Moniker_StatusCodeCollection	= "Welririx.CDR.BusinessLicense.StatusCodeCollection";        
		private const string m_Moniker_AccessItem = "Welririx.Core.AccessControl.AccessItem";
		private const string m_Moniker_AccessItemCollection = "Welririx.Core.AccessControl.AccessItemCollection";
		private const string m_Moniker_AccessGroup = "Welririx.Core.AccessControl.AccessGroup";
		private const string m_Moniker_AccessGroupCollection = "Welririx.Core.AccessControl.AccessGroupCollection";
		#endregion

		#region Protected Property
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/LicenseStatusCode.aspx";
			}
		}
		#endregion
	
		#region Public method
		/// <summary>
		/// The collection is registered only after the base defaults succeed. If NewComponent
		/// returns null, nothing is added, so every handler that later fetches it by
		/// m_STATUSCODECOL checks for null. Exceptions are shown in an error box and do not change
		/// the returned result.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result oResult = Result.Success;
			try
			{
				oResult = base.SetDefaultValues();
				if(oResult.IsSuccess)
				{
					//General Collections
					IStatusCodeCollection oStatusCollection=(IStatusCodeCollection)NewComponent(m_Moniker_StatusCodeCollection, base.CurrentUser);
					if(oStatusCollection!=null)
					{
						CompList.Add(oStatusCollection, m_STATUSCODECOL);
					}
				}
			}
			catch(System.Exception ex)
			{
				OpenErrorBox(ex);
			}
			return oResult;
		}
		/// <summary>
		/// Gets the main BusObj page url.
		/// </summary>
		/// <param name="BusObjColl"></param>
		/// <returns></returns>
		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
			// Ties the page to the collection moniker and to the CompList key of the collection.
			BusObjColl.Add(new BusObjPageItem("LicenseStatusCode.aspx", m_Moniker_StatusCodeCollection, m_STATUSCODECOL));
			return Result.Success;
		}
		/// <summary>
		/// Initializes the view.
		/// </summary>
		/// <returns></returns>
		public override Result InitView()
		{
			return SetViewPage(PageUrl);
		}
		/// <summary>
		/// Initialises the load.
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			Result oResult = base.InitialLoad();
			oResult = base.InitialLoad();
			// Status codes are loaded only when the base load succeeded.
			if(oResult.IsSuccess)
				oResult = LoadStatusCodes();
			return oResult;
		}
		/// <summary>
		/// Called when [close status code].
		/// </summary>
		/// <returns></returns>
		public Result OnCloseStatusCode()
		{
			return CloseView();
		}

		/// <summary>
		/// The comp argument is ignored and the call goes to the single-argument overload.
		/// </summary>
		protected override Result UpdateGridRows(GridState grid, string comp)
		{
			return UpdateGridRows(grid);
		}

		/// <summary>
		/// Reads the first updated row, where gcKey holds the code as it was before the edit and
		/// gcStatus holds the typed code. If the code is unchanged, only the status record is
		/// saved, with its description and dates. Otherwise the code, its access item and every
		/// virtual copy are renamed. An empty gcStatus, or no matching status, leaves everything
		/// untouched and returns success.
		/// </summary>
		protected override Result UpdateGridRows(GridState grid)
		{
			Result oResult = Result.Success;
			try
			{
				if(grid.UpdatedRows.Count > 0)
				{
					IStatusCode oStatus = null;
					// A null cell value throws here. The exception is caught below and shown
					// through OpenErrorBox.
					string sKey = grid.UpdatedRows[0].Cells["gcKey"].Value.ToString();
					string sStatus = grid.UpdatedRows[0].Cells["gcStatus"].Value.ToString();
					string sDesc = grid.UpdatedRows[0].Cells["gcDescription"].Value.ToString();
					string sEffective = grid.UpdatedRows[0].Cells["gcEffectiveDate"].Value.ToString();
					string sExpiry = grid.UpdatedRows[0].Cells["gcExpireDate"].Value.ToString();

					if(sStatus.Length > 0)
					{
						// get status code to update
						IStatusCodeCollection oStatusCollection = (IStatusCodeCollection)base.CompList.GetByID(m_STATUSCODECOL);
						if(oStatusCollection != null)
						{
							foreach(IStatusCode oStat in oStatusCollection)
							{
								// The key is matched against the access name rather than Code.
								// This works because AddAccessItem and UpdateAccessItem always set
								// AccessName to Code.
								if(oStat.AccessItem.AccessName == sKey)
								{
									oStatus = oStat;
									break;
								}
							}
						}
                        
						if(oStatus != null)
						{
							// An empty date cell keeps the stored date. DateTime.Parse throws
							// FormatException on text it cannot read, and that exception lands in
							// the catch block.
							if(sEffective.Length > 0)
							{
								oStatus.EffectiveDate = DateTime.Parse(sEffective);
							}
							if(sExpiry.Length > 0)
							{
								oStatus.ExpireDate = DateTime.Parse(sExpiry);
							}
							oStatus.Description = sDesc;
							
							// Equal names mean the code itself was not edited. Only the
							// description or the dates changed.
							if(oStatus.AccessItem.AccessName == sStatus)
							{
								//just updating description
								if(oResult.IsSuccess)
								{
									oResult = oStatus.BeginTransaction("UpdateStatus");
									if(oResult.IsSuccess)
									{
										oResult = oStatus.Update();
										if(oResult.IsSuccess)
										{
											// With bUpdate false, a virtual group that lacks a
											// copy gets one added, but existing copies keep their
											// names.
											oResult = UpdateVirtualNodes(oStatus, false);
											if(oResult.IsSuccess)
											{
												// The commit result is merged into the running
												// result, and the grid is refreshed only on this
												// success path.
												oResult += oStatus.CommitTransaction("UpdateStatus");
												grid.Refresh(true);
											}
											else
											{
												oResult += oStatus.RollBackTransaction("UdpateStatus");
											}
										}
										else
										{
											oResult += oStatus.RollBackTransaction("UdpateStatus");
										}
									}
								}
							}
							else
							{
								//need to update access item as well
								oResult = oStatus.BeginTransaction("UpdateStatus");
								if(oResult.IsSuccess)
								{
									// Code must be set before UpdateAccessItem runs, because that
									// method copies Code into the access item's AccessName.
									oStatus.Code = sStatus;
									
									oResult = oStatus.Update();
									if(oResult.IsSuccess)
									{
										oResult = UpdateAccessItem(oStatus);
										if(oResult.IsSuccess)
										{
											// Copies are renamed after the access item, because
											// UpdateVirtualItem copies its AccessName from the
											// already renamed access item.
											oResult = UpdateVirtualNodes(oStatus, true);
											if(oResult.IsSuccess)
											{
												oResult += oStatus.CommitTransaction("UpdateStatus");
												grid.Refresh(true);
											}
											else
											{
												oResult += oStatus.RollBackTransaction("UdpateStatus");
											}
										}
										else
										{
											oStatus.RollBackTransaction("UdpateStatus");
										}
									}
									else
									{
										oResult += oStatus.RollBackTransaction("UdpateStatus");
									}
								}
								else
								{
									oResult += oStatus.RollBackTransaction("UdpateStatus");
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
			return oResult;
		}

		/// <summary>
		/// The comp argument is ignored and the call goes to the single-argument overload.
		/// </summary>
		protected override Result DeleteGridRows(GridState grid, string comp)
		{
			return DeleteGridRows(grid);
		}

		/// <summary>
		/// Matches the first deleted key against Code, whereas the update path matches against the
		/// access name. The steps run in a fixed order: remove the virtual copies, delete the
		/// status, delete its access item, commit, then drop the status from the in-memory
		/// collection. Any failed step rolls back the status transaction.
		/// </summary>
		protected override Result DeleteGridRows(GridState grid)
		{
			Result oResult = Result.Success;
			IStatusCode oStatus = null;
			try
			{
				IStatusCodeCollection oStatusCollection = (IStatusCodeCollection)base.CompList.GetByID(m_STATUSCODECOL);
				if(grid.DeletedKeys.Count > 0 && oStatusCollection != null)
				{
					string sKey = grid.DeletedKeys[0].ToString();
					if(sKey.Length > 0)
					{
						oStatus = null;
						foreach(IStatusCode oStat in oStatusCollection)
						{
							if(oStat.Code == grid.DeletedKeys[0].ToString())
							{
								oStatus = oStat;
								break;
							}
						}

						if(oStatus != null)
						{
							oResult = oStatus.BeginTransaction ("DeleteStatus");
							if (oResult.IsSuccess) 
							{
								// The access item's id is copied into a separate component before
								// the status is deleted. DeleteAccessItem then loads the full item
								// by that key.
								IAccessItem oAccessItem = (IAccessItem) NewComponent(m_Moniker_AccessItem);
								if (oAccessItem != null) 
								{
									oAccessItem.AccessId = oStatus.AccessItem.AccessId;
									oResult = RemoveVirtualItems(oStatus);
									if(oResult.IsSuccess)
									{
									
										oResult = oStatus.Delete();
										if (oResult.IsSuccess) 
										{
											oResult = DeleteAccessItem(oAccessItem);
											if (oResult.IsSuccess) 
											{
												oResult += oStatus.CommitTransaction ("DeleteStatus");
												oResult += oStatusCollection.Remove(oStatus);
												grid.Refresh(true);
											} 
											else 
											{
												oResult += oStatus.RollBackTransaction ("DeleteStatus");
											}
										} 
										else 
										{
											oResult += oStatus.RollBackTransaction ("DeleteStatus");
											// Result code 6012 from the failed delete is replaced
											// by a fatal result carrying the localized
											// "CannotDelete" text.
											if (oResult.Code == 6012) 
											{
												//Cannot delete due to checkin constraint on SQL Server
												//Change Cannot Load Form to cannot delete.
												oResult = new Result(2, ResultSeverity.Fatal, LoadLocalString("CannotDelete"));
											}
										}
									}
									else
									{
										oResult += oStatus.RollBackTransaction ("DeleteStatus");
									}
								} 
								else 
								{
									oResult += oStatus.RollBackTransaction ("DeleteStatus");
								}
							}
						}
					}
					// The grid is refreshed whenever a deleted key was present, whatever the
					// outcome.
					grid.Refresh(true);
				}
			}
			catch(Exception ex)
			{
				// On an exception, the found status has its transaction rolled back. The exception
				// is returned inside an error Result rather than shown in an error box.
				if(oStatus != null)
				{
					oStatus.RollBackTransaction("DeleteStatus");
				}
				oResult = new Result(1, ResultSeverity.Error, "Exception deleting status code.", ex);
			}
			return oResult;
		}

		/// <summary>
		/// The comp argument is ignored and the call goes to the single-argument overload.
		/// </summary>
		protected override Result AddGridRows(GridState grid, string comp)
		{
			return AddGridRows(grid);
		}

		/// <summary>
		/// Validates the first added row, then builds a new status code. It adds the status's
		/// access item, the status itself and its virtual copies, commits, and appends the status
		/// to the collection. The method returns oRetResult, which stays Success when a
		/// duplicate-record failure has been turned into a validation message on the status column.
		/// </summary>
		protected override Result AddGridRows(GridState grid)
		{
			Result oResult = Result.Success;
			
			Result oRetResult = Result.Success;
			// GetGridName returns the full control key that ends in "gStatusCode", and "!gcStatus"
			// targets the status column. For example, a key "x_gStatusCode" gives
			// "x_gStatusCode!gcStatus".
			string GridName = GetGridName("gStatusCode");
			string CtrlKey = GridName + "!gcStatus";
			string Message = "";
	
			try
			{
				if(grid.AddedRows.Count > 0)
				{
					string sStatus = grid.AddedRows[0].Cells["gcStatus"].Value.ToString();
					string sDesc = grid.AddedRows[0].Cells["gcDescription"].Value.ToString();
					string sEffective = grid.AddedRows[0].Cells["gcEffectiveDate"].Value.ToString();
					string sExpiry = grid.AddedRows[0].Cells["gcExpireDate"].Value.ToString();
					
					// Validation runs before the empty check, so an empty code that passes
					// validation falls through to the length test and adds nothing.
					if (!ValidateStatusCode(sStatus, ref Message))
					{
						SetValidationMessage(CtrlKey, Message);
					}
					else if(sStatus.Length > 0)
					{
						IStatusCode oStatus = (IStatusCode)NewComponent(m_Moniker_StatusCode);
						if(oStatus != null)
						{
							oStatus.Code = sStatus;
							if(sEffective.Length > 0)
							{
								oStatus.EffectiveDate = DateTime.Parse(sEffective);
							}
							if(sExpiry.Length > 0)
							{
								oStatus.ExpireDate = DateTime.Parse(sExpiry);
							}
							oStatus.Description = sDesc;
					
							oResult = oStatus.BeginTransaction("AddStatus");
							// The access item is added before the status, because AddVirtualNodes
							// copies its AccessId into each copy's SourceId.
							oResult = AddAccessItem(oStatus);
							if(oResult.IsSuccess)
							{
								oResult = oStatus.Add();
								if(oResult.IsSuccess)
								{
									oResult = AddVirtualNodes(oStatus);
									if(oResult.IsSuccess)
									{
										oResult += oStatus.CommitTransaction("AddStatus");
										
										IStatusCodeCollection oStatusCol = (IStatusCodeCollection) base.CompList.GetByID(m_STATUSCODECOL);
										
										if(oStatusCol != null)
										{
											oResult += oStatusCol.Add(oStatus);
										
											grid.Refresh(true);
										}

										oRetResult = oResult;
									}
									else
									{
                                    oResult += oStatus.RollBackTransaction("AddStatus");
										// A failure whose description contains "Record already
										// exists." becomes a validation message on the status
										// column. Any other failure is returned to the caller.
										if (oResult.Description.IndexOf("Record already exists.") > 0)
										{
											Message = "Status Code already exists";
											SetValidationMessage(GridName + "!gcStatus", Message);
										}
										else
										{
											oRetResult = oResult;
										}
									}
								}
								else
								{
									oResult += oStatus.RollBackTransaction("AddStatus");
									if (oResult.Description.IndexOf("Record already exists.") > 0)
									{
										Message = "Status Code already exists";
										SetValidationMessage(GridName + "!gcStatus", Message);
									}
									else
									{
										oRetResult = oResult;
									}
								}
							}
							else
							{
								oResult += oStatus.RollBackTransaction("AddStatus");
								if (oResult.Description.IndexOf("Record already exists.") > 0)
								{
									Message = "Status Code already exists";
									SetValidationMessage(GridName + "!gcStatus", Message);
								}
								else
								{
									oRetResult = oResult;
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
			return oRetResult;
		}		

		/// <summary>
		/// Rejects codes longer than 10 characters, then compares the code with every code in the
		/// collection and loads the collection first if needed. On Oracle, both sides are
		/// upper-cased, so "ab" clashes with "AB". On other vendors, the case-sensitive CompareTo
		/// treats them as different.
		/// </summary>
		private bool ValidateStatusCode(string StatusCode, ref string Message)
		{
			bool Valid = true;

			// The provider's platform vendor, as text, is compared with "Oracle" in both places
			// below.
			string sPVendor = CurrentUser.GetProvider().PlatformVendor.ToString();
			
			if (StatusCode.Length > 10)
			{
				Valid = false;
				Message = "Status code length exceeds maximum length of 10.";
			}
			else
			{
				IStatusCodeCollection oStatusCol = (IStatusCodeCollection) base.CompList.GetByID(m_STATUSCODECOL);
			
				if(oStatusCol != null)
				{
					string sStatusCode = StatusCode;

					if (sPVendor == "Oracle")
					{
						sStatusCode = StatusCode.ToUpper();
					}
                    
					if(!oStatusCol.IsLoaded)
					{
						oStatusCol.Load();
					}
                    
					foreach(IStatusCode oStat in oStatusCol)
					{
						string sVStatus = oStat.Code;
						if (sPVendor == "Oracle")
						{
							sVStatus = oStat.Code.ToUpper();
						}
						

						if (sVStatus.CompareTo(sStatusCode) == 0)
						{
							Valid = false;
							Message = "Status Code already exists";
							break;
						}
					}
				}
			}
			return Valid;
		}

		/// <summary>
		/// Scans the keys of the page's control values and returns the first key that ends with
		/// sName. If no key matches, it returns an empty string, which leaves callers with a bare
		/// "!gcStatus" key.
		/// </summary>
		private string GetGridName(string sName)
		{
			string sGridName = "";
			string sEntry = "";
			System.Collections.IDictionaryEnumerator dict = VContext.ControlValues.GetEnumerator();
			
			if (dict != null)
			{
				while(dict.MoveNext())
				{
					sEntry = dict.Key.ToString();
					if(sEntry.EndsWith(sName))
					{
						sGridName = sEntry;
						break;
					}
				}
			}
			
			return sGridName;
		}
		/// <summary>
		/// Loads the collection.
		/// </summary>
		/// <returns></returns>
		private Result LoadStatusCodes()
		{
			Result oResult = Result.Success;
			try
			{
				IStatusCodeCollection oStatusCollection = (IStatusCodeCollection)base.CompList.GetByID(m_STATUSCODECOL);
				if(oStatusCollection != null)
				{
					oResult = oStatusCollection.Load();
				}
			}
			catch(System.Exception ex)
			{
				OpenErrorBox(ex);
			}
			return oResult;
		}
		/// <summary>
		/// Get Duplicate Status Node Id
		/// </summary>
		/// <returns>Duplicate Status Node Id</returns>
		private int GetDuplicateGroupNodeId()
		{
			Result oResult = Result.Success;
			int				nodeid			= 1;

			IAccessGroup oAccessGroup = (IAccessGroup) NewComponent(m_Moniker_AccessGroup);
			if(oAccessGroup != null)
			{
				oAccessGroup.AccessGroupKey = DUPLICATESTATUSNODEID;
				oResult = oAccessGroup.LoadByKey();
				if(oResult.IsSuccess && !oResult.IsNoDataFound)
				{
					nodeid = oAccessGroup.AccessGroupKey;
				}
			}
			return nodeid;
		}
		/// <summary>
		/// Loads the item by its AccessId first. If no record is found, the load result is returned
		/// and nothing is deleted. Otherwise the item is deleted in its own "DeleteStatusAccess"
		/// transaction.
		/// </summary>
		private Result DeleteAccessItem(IAccessItem oItem)
		{
			Result oResult = Result.Success;
			oResult = oItem.LoadByKey();
					
			if (oResult.IsSuccess && !oResult.IsNoDataFound) 
			{
				oResult = oItem.BeginTransaction("DeleteStatusAccess");
				if (oResult.IsSuccess) 
				{
					oResult = oItem.Delete();
					if (oResult.IsSuccess) 
					{
						oResult = oItem.CommitTransaction("DeleteStatusAccess");
					} 
					else 
					{
						oResult += oItem.RollBackTransaction("DeleteStatusAccess");
					}
				}
			}
			return oResult;
		}
		/// <summary>
		/// Copies the status Code into the access item's AccessName and saves it in its own
		/// transaction.
		/// </summary>
		private Result UpdateAccessItem(IStatusCode oStatus)
		{
			Result oResult = Result.Success;
			
			oStatus.AccessItem.AccessName = oStatus.Code;
			oResult = oStatus.AccessItem.BeginTransaction("UpdateStatusAccess");
			if(oResult.IsSuccess)
			{
				oResult = oStatus.AccessItem.Update();
				if(oResult.IsSuccess)
				{
					oResult = oStatus.AccessItem.CommitTransaction("UpdateStatusAccess");
				}
				else
				{
					oStatus.AccessItem.RollBackTransaction("UpdateStatusAccess");
				}
			}
			return oResult;
		}
		/// <summary>
		/// Places the access item in the duplicate-status group, names it after the code and turns
		/// off group permission. It fails with an error result when that group cannot be found.
		/// </summary>
		private Result AddAccessItem(IStatusCode oStatus)
		{
			Result oResult = Result.Success;
			
			oStatus.AccessItem.AccessGroup.AccessGroupKey	= GetDuplicateGroupNodeId();
					
			if (oStatus.AccessItem.AccessGroup.AccessGroupKey > 1) 
			{
				oStatus.AccessItem.AccessName = oStatus.Code;
				oStatus.AccessItem.GroupPermission = false;
						
				oResult = oStatus.AccessItem.BeginTransaction("AddStatusAccess");
				oResult = oStatus.AccessItem.Add();
				if (oResult.IsSuccess) 
				{
					oResult = oStatus.AccessItem.CommitTransaction("AddStatusAccess");
				} 
				else 
				{
					oStatus.AccessItem.RollBackTransaction("AddStatusAccess");
				}
			} 
			else 
			{
				oResult = new Result(oStatus.AccessItem, 1, ResultSeverity.Error, "No group key was found for the Duplicate Per Status Code node.");
			}
			return oResult;
		}
		/// <summary>
		/// Creates one copy of the status's access item in the given group, with the same name and
		/// with SourceId set to the original's AccessId. If NewComponent returns null, it returns
		/// Success without adding anything.
		/// </summary>
		private Result AddVirtualItem(IAccessGroup oGroup, IStatusCode oStatus)
		{
			Result result = Result.Success;
			IAccessItem accessItem = (IAccessItem) NewComponent(m_Moniker_AccessItem);
			if(accessItem != null)
			{
				accessItem.AccessGroup = oGroup;
				accessItem.SourceId = oStatus.AccessItem.AccessId;
				accessItem.AccessName = oStatus.AccessItem.AccessName;
				accessItem.GroupPermission = false;

				result = accessItem.BeginTransaction("AddGroupItem");
				if(result.IsSuccess)
				{
					result = accessItem.Add();
					if(result.IsSuccess)
					{
						result = accessItem.CommitTransaction("AddGroupItem");
					}
					else
					{
						accessItem.RollBackTransaction("AddGroupItem");
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Loads every group whose SourceGroupKey is DUPLICATESTATUSNODEID and whose IsVirtual is
		/// "Y", and adds one copy to each. It stops at the first failure. When no groups are found,
		/// the load result is returned unchanged.
		/// </summary>
		private Result AddVirtualNodes(IStatusCode oStatus)
		{
			Result result = Result.Success;
			IAccessGroupCollection groupCol = (IAccessGroupCollection) NewComponent(m_Moniker_AccessGroupCollection);
			if(groupCol != null)
			{
				DBOperativeCollection dbOpColl = new DBOperativeCollection();
				dbOpColl.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.SourceGroupKey", ComparisonOperator.Equal, DUPLICATESTATUSNODEID));
				dbOpColl.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.IsVirtual", ComparisonOperator.Equal,  "Y"));
			
				result = groupCol.Load(dbOpColl);
				if(result.IsSuccess && !result.IsNoDataFound)
				{
					foreach(IAccessGroup oGroup in groupCol)
					{
						result = AddVirtualItem(oGroup, oStatus);
						if(!result.IsSuccess)
							break;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Looks in the group for the item whose SourceId equals the status's AccessId. If no such
		/// item is found, a copy is added. If it is found and bUpdate is set, it is renamed to the
		/// access item's current name. A group that loads with no items at all skips both branches
		/// and gets no copy.
		/// </summary>
		private Result UpdateVirtualItem(IAccessGroup oGroup, IStatusCode oStatus, bool bUpdate)
		{
			Result result = Result.Success;
			
			IAccessItemCollection itemCol = (IAccessItemCollection) NewComponent(m_Moniker_AccessItemCollection);
			if(itemCol != null)
			{
				IAccessItem oItem = null;
				bool bIsNew = true;
				DBOperativeCollection dbOpColl = new DBOperativeCollection();
				dbOpColl.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessItem.AccessGroup.AccessGroupKey", ComparisonOperator.Equal, oGroup.AccessGroupKey));
				result = itemCol.Load(dbOpColl);
				if(result.IsSuccess && !result.IsNoDataFound)
				{
					foreach(IAccessItem accessItem in itemCol)
					{
						if(accessItem.SourceId == oStatus.AccessItem.AccessId)
						{
							bIsNew = false;
							oItem = accessItem;
							break;
						}
					}
					
					if(bIsNew)
					{
						// add if not found
						result = AddVirtualItem(oGroup, oStatus);
					}
					else
					{
						if(bUpdate && oItem != null)
						{
							oItem.AccessName = oStatus.AccessItem.AccessName;
							result = oItem.BeginTransaction("UpdateGroupItem");
							if(result.IsSuccess)
							{
								result = oItem.Update();
								if(result.IsSuccess)
								{
									result = oItem.CommitTransaction("UpdateGroupItem");
								}
								else
								{
									oItem.RollBackTransaction("UpdateGroupItem");
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Uses the same group query as AddVirtualNodes and applies UpdateVirtualItem to each
		/// group, stopping at the first failure.
		/// </summary>
		private Result UpdateVirtualNodes(IStatusCode oStatus, bool bUpdate)
		{
			Result result = Result.Success;
			
			IAccessGroupCollection groupCol = (IAccessGroupCollection) NewComponent(m_Moniker_AccessGroupCollection);
			if(groupCol != null)
			{
				DBOperativeCollection dbOpColl = new DBOperativeCollection();
				dbOpColl.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.SourceGroupKey", ComparisonOperator.Equal, DUPLICATESTATUSNODEID));
				dbOpColl.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.IsVirtual", ComparisonOperator.Equal,  "Y"));
			
				result = groupCol.Load(dbOpColl);
				if(result.IsSuccess && !result.IsNoDataFound)
				{
					foreach(IAccessGroup oGroup in groupCol)
					{
						result = UpdateVirtualItem(oGroup, oStatus, bUpdate);
						if(!result.IsSuccess)
							break;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Loads every item, in any group, whose SourceId equals the status's AccessId. Each item
		/// is deleted in its own transaction, nested inside one transaction on the collection. The
		/// first failure stops the loop and rolls back the collection transaction. Otherwise the
		/// collection transaction is committed.
		/// </summary>
		private Result RemoveVirtualItems(IStatusCode oStatus)
		{
			Result result = Result.Success;
			
			IAccessItemCollection itemCol = (IAccessItemCollection) NewComponent(m_Moniker_AccessItemCollection);
			if(itemCol != null)
			{
				DBOperativeCollection dbOpColl = new DBOperativeCollection();
				dbOpColl.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessItem.SourceId", ComparisonOperator.Equal, oStatus.AccessItem.AccessId));
				result = itemCol.Load(dbOpColl);
				if(result.IsSuccess && !result.IsNoDataFound)
				{
					bool bError = false;
					result = itemCol.BeginTransaction("RemoveGroupItem");
					if(result.IsSuccess)
					{
						foreach(IAccessItem accessItem in itemCol)
						{
							result = accessItem.BeginTransaction("RemoveVirtualItem");
							if(result.IsSuccess)
							{
								result = accessItem.Delete();
								if(result.IsSuccess)
								{
									result += accessItem.CommitTransaction("RemoveVirtualItem");
								}
								else
								{
									result += accessItem.RollBackTransaction("RemoveVirtualItem");
								}
							}
							if(!result.IsSuccess)
							{
								bError = true;
								break;
							}
						}

						if(bError)
						{
							result += itemCol.RollBackTransaction("RemoveGroupItem");
						}
						else
						{
							result += itemCol.CommitTransaction("RemoveGroupItem");
						}
					}
				}
			}
			return result;
		}
		#endregion Public methods
	}
}
