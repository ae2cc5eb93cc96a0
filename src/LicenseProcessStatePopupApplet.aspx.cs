using System;
using System.Collections;
using System.Data;
using System.Diagnostics;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.SystemService;
using Welririx.Core.Security;
using Welririx.CDR.Common.Controls;
using Welririx.CDR.Common.Controls.UI;
using Welririx.Core.Business;
using Welririx.Core.Formatters;
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Search Applet for Process States
	/// </summary>
	public class LicenseProcessStatePopupApplet : Welririx.Search.SearchApplet
	{
		public LicenseProcessStatePopupApplet() { }

		#region protected enums
		/// <summary>
		/// Only INCLUDE makes LoadGridData filter rows; EXCLUDE or no stored value leaves the grid
		/// untouched.
		/// </summary>
		protected enum e_IncludeEndorsements { INCLUDE = 1, EXCLUDE = 0, DONTCARE = -1 }
		#endregion	// protected enums

		#region protected properties
		protected string SessionApplTypeKey
		{
			// Prefixed with the instance id so that separate applet instances in one session keep
			// separate application type filters.
			get { return VContext.InstanceId + "_APPLTYPEKEY"; }
		}
		#endregion	// protected properties

        #region Search Methods

        public override Result InitView() {
			return base.InitView(true, PagePath + "/LicenseProcessStatePopup.ascx");
		}

		/// <summary>
		/// Embed the applet as a popup dialog within <c>ParentWindow</c>
		/// </summary>
		/// <param name="modal">Should open as a modal dialog</param>
		/// <returns>Result of operation</returns>
		public Result InitView(bool modal) {
			DBOperativeCollection wheres = new DBOperativeCollection();
			if (modal) {
				string sourceID = VContext.SourceID;
				// A single space is treated like a missing source id, so no code filter is read.
				if (sourceID != null && sourceID.Length > 0 && sourceID != " ") {
					foreach (DictionaryEntry de in VContext.ControlValues) {
						if (de.Key.ToString() == sourceID) {
							string code = de.Value.ToString();

							// A blank code adds no filter; the loop still stops at the first entry
							// whose key matches the source id.
							if (code.Trim().Length > 0) {
								wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense",
									"LicenseProcessState.Code",
									ComparisonOperator.Like, code));
							}
							break;
						}
					}
				}
			}
			return InitView(modal, true, PagePath + "/LicenseProcessStatePopup.ascx", wheres);
		}

		/// <summary>
		/// Embed the applet as a popup dialog within <c>ParentWindow</c>
		/// </summary>
		/// <param name="modal">Should open as a modal dialog</param>
		/// <param name="nLicenseApplTypeKey">Filter return list to only process states
		/// assigned to the given Appliction License Type.</param>
		/// <returns>Result of operation</returns>
		public Result InitView(bool modal, int nLicenseApplTypeKey) {
			Result res = InitView(modal);
			VContext.Session[SessionApplTypeKey] = nLicenseApplTypeKey;
			return res;
		}

		/// <summary>
		/// Embed the applet as a popup dialog within <c>ParentWindow</c>
		/// </summary>
		/// <param name="nLicenseApplTypeKey">Filter return list to only process states
		/// assigned to the given Appliction License Type.</param>
		/// <returns>Result of operation</returns>
		public Result InitView(int nLicenseApplTypeKey) {
			VContext.Session[SessionApplTypeKey] = nLicenseApplTypeKey;
			return InitView(true, true, PagePath + "/LicenseProcessStatePopup.ascx", new DBOperativeCollection());
		}

		/// <summary>
		/// Embed the applet as a popup dialog within <c>ParentWindow</c>; and
		/// clamp the list of process states that can be seen to the ones
		/// mapped to the given endorsement type
		/// </summary>
		/// <returns>Result of operation</returns>
		public Result InitView(bool modal, int nLicenseApplTypeKey, IEndorsementType oEndType) {
			Result res = Result.Success;

			// With INCLUDE set, LoadGridData keeps only the rows whose key is in the "EndrStates"
			// list saved below.
			SaveStateValue("ForEndorsements", e_IncludeEndorsements.INCLUDE);

			if (oEndType != null) {
				CompList.Add(oEndType, "EndorsementType");
			}

			DBOperativeCollection wheres = new DBOperativeCollection();
			string sourceID = VContext.SourceID;
			if (sourceID != null && sourceID.Length > 0 && sourceID != " ") {
				foreach (DictionaryEntry de in VContext.ControlValues) {
					if (de.Key.ToString() == sourceID) {
						string code = de.Value.ToString();

						if (code.Trim().Length > 0) {
							wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense",
								"LicenseProcessState.Code",
								ComparisonOperator.Like, code));
						}
						break;
					}
				}
			}
			// Collect the process states mapped to the endorsement type
			ArrayList aryKeys = new ArrayList();
            if (aryKeys != null)
            {
                if (oEndType != null)
                {
                    IEndorsementProcessStateCollection endrStates =
                       (IEndorsementProcessStateCollection)NewComponent("Welririx.CDR.BusinessLicense.EndorsementProcessStateCollection", CurrentUser);
                    if (endrStates != null)
                    {
                        endrStates.EndorsementType = oEndType.EndorsementTypeKey;
                        res = endrStates.Load();
                        if (res.IsSuccess)
                        {
                            foreach (IEndorsementProcessState es in (endrStates))
                            {
                                aryKeys.Add(es.ProcessState.ProcessStateKey);
                            }
                        }
                    }
                    // If the load fails, the saved list stays empty and LoadGridData then hides
                    // every row.
                    SaveStateValue("EndrStates", aryKeys);
                }

                // Proceed with the rest of the wheres ...
                if (wheres.Count > 0) {
                    res = InitView(modal, true, PagePath + "/LicenseProcessStatePopup.ascx", wheres);
                }
                else {
                    res = InitView(modal, nLicenseApplTypeKey);
                }
            }
			return res;
		}

		/// <summary>
		/// Embed the applet as a popup dialog within <c>ParentWindow</c>; and
		/// clamp the list of endorsement process states that can be seen to the ones
		/// mapped to the given endorsement type
		/// </summary>
		/// <returns>Result of operation</returns>
		public Result InitView(bool modal, int nLicenseApplTypeKey, int nEndorsementTypeKey) {
			Result res = Result.Success;

			// Keys of 1 or below are taken as no specific endorsement type. The endorsement row
			// filter is switched off.
			if (nEndorsementTypeKey > 1) {
				IEndorsementType eType = (IEndorsementType)NewComponent("Welririx.CDR.BusinessLicense.EndorsementType");
				if (eType != null) {
                    eType.EndorsementTypeKey = nEndorsementTypeKey;
					res = eType.LoadByKey();
					if (res.IsSuccess) {
						res += InitView(modal, nLicenseApplTypeKey, eType);
					}
				}
				else {
					res = InitView(modal, nLicenseApplTypeKey);
				}
			}
			else {
				SaveStateValue("ForEndorsements", e_IncludeEndorsements.EXCLUDE);
				res = InitView(modal, nLicenseApplTypeKey);
			}
			return res;
		}
		#endregion	// Search Methods

		#region Methods
		override protected Result PerformSearch(DBOperativeCollection wheres, bool substitute) {
			Result res = Result.Success;
			int nApplType;
			// A session application type takes precedence over the endorsement type's license
			// type. Without either, the search returns an error.
			if (VContext.Session[SessionApplTypeKey] != null) {
				nApplType = (int)VContext.Session[SessionApplTypeKey];
			}
			else {
				IEndorsementType eType = (IEndorsementType)CompList.GetByID("EndorsementType");
				if (eType != null) {
					nApplType = eType.LicenseType.LicenseTypeKey;
				}
				else {
					return new Result(4101001, ResultSeverity.ERR, "Cannot determine License Type"); // **hard-codeok
				}
			}
			if (wheres == null)
				wheres = new DBOperativeCollection();
			else {
				// Only the first criterion is checked. It is dropped when its value is an empty
				// string, such as a blank code field.
				if (wheres.Count > 0 && wheres[0].Value != null && wheres[0].Value.ToString().Length == 0) {
					wheres.RemoveAt(0);
				}
			}

			if (wheres != null) {
				// Only apply filter if the inbound application licence type filter is more than "All".
				if (nApplType > 1) {
					wheres.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "LicenseProcessState.LicenseType.LicenseTypeKey",
						ComparisonOperator.Equals, nApplType));
				}

				res = base.PerformSearch(wheres, substitute);
			}
			return res;
		}

		/// <summary>
		///  Based on state, clamp (further) the set of States that can be seen in search
		/// </summary>
		override protected Result LoadGridData(DataTablePager table, GridState gridState) {
			Result res = Result.Success;

			// Checked for null first, because casting a null state value to the enum throws.
			if (GetStateValue("ForEndorsements") != null &&
				(e_IncludeEndorsements)GetStateValue("ForEndorsements") == e_IncludeEndorsements.INCLUDE) {

				// Rows are gathered first and removed after the loop, since removing from
				// table.Rows while enumerating it throws.
				ArrayList aryRemoveRows = new ArrayList();
				ArrayList aryMatchFilterKeys = (ArrayList)GetStateValue("EndrStates");
				if (aryMatchFilterKeys != null) {
					// find states which are not to be displayed ...
					foreach (DataRow dr in table.Rows) {
						bool bMatched = false;
						// A row without a key value makes int.Parse throw.
						int nPstKey = int.Parse(dr["APLICPROCESSSTATEKEY"].ToString());
						foreach (object oFk in aryMatchFilterKeys) {
							if ((int)oFk == nPstKey) {
								bMatched = true;
								break;
							}
						}
						if (!bMatched) {
							aryRemoveRows.Add(dr);
						}
					}
					// remove unmatched ...
					foreach (DataRow dr in aryRemoveRows) {
						table.Rows.Remove(dr);
					}
				}
			}

			res += base.LoadGridData(table, gridState);
			return res;
		}

		/// <summary>
		/// Clears the session key and both state values, so that the next opening of the popup does
		/// not inherit these filters.
		/// </summary>
		protected override void CleanUpStateSettings() {
			if (VContext.Session != null && VContext.Session[SessionApplTypeKey] != null) {
				VContext.Session.Remove(SessionApplTypeKey);
			}
			base.CleanUpStateSettings();
			ClearStateValue("ForEndorsements");
			ClearStateValue("EndrStates");
		}
		#endregion // Methods
	}
}
