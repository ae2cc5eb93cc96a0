// Stand-in for the Welririx platform: the platform's configured data that the module names by number or path.
using System.Collections.Generic;
using Welririx.Billing;
using Welririx.CDR;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;

namespace Welririx.Core
{
	internal static class PlatformData
	{
		internal static void Seed()
		{
			AddGroup(2000, "CDR", 0, 0, false);
			AddGroup(2001, "Business License", 2000, 0, false);
			AddGroup(2252, "Application Types", 2001, 0, false);
			AddGroup(2002, "Templates", 2001, 0, false);
			// What a new license type's access group copies: one group for each kind of type under it.
			AddGroup(2254, "License Type", 2002, 0, false);
			AddGroup(2260, "Endorsement", 2254, 0, false);
			AddGroup(2261, "Fee", 2254, 0, false);
			AddGroup(2262, "Inspection", 2254, 0, false);
			AddGroup(2263, "Inspection Detail", 2254, 0, false);
			AddGroup(2264, "License Detail", 2254, 0, false);
			AddGroup(2265, "Review", 2254, 0, false);
			// What the access group of a new inspection, review or endorsement type copies.
			AddGroup(2256, "Inspection Type", 2002, 0, false);
			AddGroup(2258, "Review Type", 2002, 0, false);
			AddGroup(3411, "Endorsement Type", 2002, 0, false);
			AddGroup(3412, "Create Endorsement", 3411, 0, false);
			// What a new fee type's access group copies (source group 12351).
			AddGroup(12351, "Fee Type", 2002, 0, false);
			// What the access group of a new license, inspection or review detail type copies.
			AddGroup(2253, "License Detail Type", 2002, 0, false);
			AddGroup(2270, "View", 2253, 0, false);
			AddGroup(2271, "Edit", 2253, 0, false);
			AddGroup(2255, "Inspection Detail Type", 2002, 0, false);
			AddGroup(2272, "View", 2255, 0, false);
			AddGroup(2273, "Edit", 2255, 0, false);
			// An inspection or review type's access group holds its detail types' groups.
			AddGroup(2276, "Inspection Detail", 2256, 0, false);
			AddGroup(2277, "Review Detail", 2258, 0, false);
			AddGroup(2257, "Review Detail Type", 2002, 0, false);
			AddGroup(2274, "View", 2257, 0, false);
			AddGroup(2275, "Edit", 2257, 0, false);
			AddGroup(5030, "Duplicate Per Status Code", 2001, 0, false);
			AddGroup(5031, "Duplicate Per Status Code (Agency)", 2001, 5030, true);
			// The code-violation groups that code enforcement keeps; inspection and review types are linked to them.
			AddComponent("Welririx.CDR.BusinessLicense.CodeViolationGroup", "Code", "HEALTH");
			AddComponent("Welririx.CDR.BusinessLicense.CodeViolationGroup", "Code", "SAFETY");
			// The case statuses of code enforcement, which open-case status checks name.
			AddComponent("Welririx.CDR.CodeEnforcement.StatusCode", "Code", "OPEN");
			AddComponent("Welririx.CDR.CodeEnforcement.StatusCode", "Code", "HEARING");
			AddComponent("Welririx.CDR.CodeEnforcement.StatusCode", "Code", "CLOSED");
			// The codes that approve a condition, which approved-condition status checks name.
			AddComponent("Welririx.CDR.BusinessLicense.ApprovalCode", "Code", "APPROVED");
			AddComponent("Welririx.CDR.BusinessLicense.ApprovalCode", "Code", "WAIVED");
			// The CDR fee library: the fees a license type's fee types are made from, one class each.
			AddFee(2, "LIC", "License Fee", ApplicationFeeType.Standard);
			AddFee(3, "APP", "Application Fee", ApplicationFeeType.Standard);
			AddFee(4, "DEP", "Initial Deposit", ApplicationFeeType.InitialDeposit);
			AddFee(5, "INSP", "Inspection At Cost", ApplicationFeeType.AtCost);
			AddFee(6, "ADEP", "Additional Deposit", ApplicationFeeType.AdditionalDeposit);
			// The billing product's penalty codes.
			AddPenalty(2, "LATE", "Late payment");
			AddPenalty(3, "NSF", "Returned payment");
			// The Business License module's default constraints (license type 1, milestone 1): each license type copies them.
			AddConstraint(2, "Expiration Date", CDRConstraintControlEnum.ccDateText);
			AddConstraint(3, "Fees", CDRConstraintControlEnum.ccGrid);
			AddConstraint(4, "Inspections", CDRConstraintControlEnum.ccInspectionListPopup);
			// The billing product's bill types.
			AddBillType(2, "Annual License");
			AddBillType(3, "Monthly License");
		}

		private static void AddPenalty(int key, string code, string description)
		{
			Welririx.Billing.PenaltyCode penalty = new Welririx.Billing.PenaltyCode();
			penalty.PenaltyCodeKey = key;
			penalty.Code = code;
			penalty.Description = description;
			ComponentStore.Table(typeof(Welririx.Billing.PenaltyCode))[key] = penalty.ToRow();
		}

		private static void AddFee(int key, string code, string description, ApplicationFeeType feeClass)
		{
			FeeType fee = new FeeType();
			fee.FeeTypeKey = key;
			fee.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
			fee.FeeCode = code;
			fee.FeeDescription = description;
			fee.FeeClass = feeClass;
			ComponentStore.Table(typeof(FeeType))[key] = fee.ToRow();
		}

		private static void AddComponent(string moniker, string field, string value)
		{
			IComponent component = ServerApplication.NewComponent(moniker, null, null);
			if (component == null)
				return;
			component.SetProperty(field, value);
			component.Add();
		}


		private static void AddBillType(int key, string name)
		{
			BillType billType = new BillType();
			billType.BillTypeKey = key;
			billType.Name = name;
			billType.BillingFamily = 2;
			ComponentStore.Table(typeof(BillType))[key] = billType.ToRow();
		}

		private static void AddConstraint(int key, string name, CDRConstraintControlEnum controlType)
		{
			Dictionary<string, object> row = new Dictionary<string, object>();
			row["ConstraintKey"] = key;
			row["ConstraintName"] = name;
			row["LicenseTypeKey"] = 1;
			row["Milestone"] = 1;
			row["Setting"] = CDRConstraintsEnum.AVAILABLE;
			row["ConstraintControlType"] = controlType;
			ComponentStore.Table("Welririx.CDR.BusinessLicense.Constraint")[key] = row;
		}

		private static void AddGroup(int key, string name, int parent, int source, bool isVirtual)
		{
			AccessGroup group = new AccessGroup();
			group.AccessGroupKey = key;
			group.AccessGroupName = name;
			group.AccessGroupParent.AccessGroupKey = parent;
			group.SourceGroupKey = source;
			group.IsVirtual = isVirtual;
			group.Display = true;
			ComponentStore.Table(typeof(AccessGroup))[key] = group.ToRow();
		}
	}
}
