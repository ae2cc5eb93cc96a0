using System;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Logging;
using Welririx.Core.Security;
using Welririx.UI.Web.Events;
using Welririx.Core.Business;

namespace Welririx.CDR.BusinessLicense
{
    public class LicenseEndorsementDetailWiz : ChildVisualApplet
    {
        private const string m_CREATEPAGETITLE = "Create License Endorsement Type Page";
        private const string m_EDITPAGETITLE = "Edit License Endorsement Type Page";

        private const string m_DEFAULTPATH = "CDR/LicenseApplication/";
        private const string m_APPLICATIONTYPEFOUND = "Page is used by: \r\n\r\n";
        private const string m_APPLICATIONTYPE = "License Type";
        private const string m_DETAILTYPE = "Endorsement Type";
       
        public LicenseEndorsementDetailWiz()
        {
        }

        protected override Result InitialLoad()
        {
            Result ret = Result.Success;
            // Restores the radio choice saved by InitView before the base load renders the page.
            SetControlValue("rbaLicenseDetail1", (string)GetStateValue("RadioBtnSetting"));
            ret = base.InitialLoad();
            return ret;
        }

        /// <summary>
        /// This is the main method called by the engine to start up the applet
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public Result InitView(object val)
        {
            Result ret = Result.Success;
            try
            {
                IEndorsementType oType = (IEndorsementType)val;
                string sClassName = oType.DetailPageName;
                string sDescription = oType.Description;

                

                // Defaults to 1 (create); 2 (edit) when the endorsement type already has a detail
                // page. A null DetailPageName throws and is swallowed by the catch.
                int iRadioBtnSetting = 1;

                if (sClassName.Length > 0)
                {
                    // Override, EndorsementType has a page
                    iRadioBtnSetting = 2;
                }

                SaveStateValue("RadioBtnSetting", iRadioBtnSetting.ToString());
                SaveStateValue("ClassName", sClassName);
                SaveStateValue("Description", sDescription);
                // The endorsement type key is stored under "LicenseTypeKey"; IsPageInUse reads it
                // back under the same name.
                SaveStateValue("LicenseTypeKey", oType.EndorsementTypeKey);

                ret = OpenModalWindow(PagePath + "/LicenseDetail1.aspx", 320, 236, "License Endorsements");
            }
            catch (Exception)
            {
                // generic error trapping
            }
            // If anything above throws, Success is still returned and no window opens.
            return ret;
        }

        /// <summary>
        /// CSR #90437, This process is no longer required, it's now handled by the 
        /// AgencyUtils Applet. 
        /// </summary>
        /// <param name="PageClass"></param>
        /// <returns></returns>
        [Obsolete("CSR #90437, This process is no longer required, it's now handled by the AgencyUtils Applet.")]
        private Result RemoveAgencyPageExtension(string PageClass)
        {
            Result ret = Result.Success;
           
            return ret;
        }

        private bool IsPageInUse(string page)
        {
            bool isUsed = false;
            Result ret = Result.Success;
            string appList = "";
            try
            {
                int currentTypeKey = (int)GetStateValue("LicenseTypeKey");

                IEndorsementTypeCollection oTypes = (IEndorsementTypeCollection)NewComponent("Welririx.CDR.BusinessLicense.EndorsementTypeCollection");
                ret = oTypes.Load();
                if (ret.IsSuccess && oTypes != null)
                {
                    appList = m_APPLICATIONTYPEFOUND;
                    foreach (IEndorsementType oType in oTypes)
                    {
                        // Only other endorsement types sharing this page count, so the one being
                        // edited can keep its own page.
                        if (oType.DetailPageName == page && oType.EndorsementTypeKey != currentTypeKey)
                        {
                            appList += m_APPLICATIONTYPE + ":\t" + oType.LicenseType.LicenseType + "\r\n";
                            appList += m_DETAILTYPE + ":\t" + oType.Description + "\r\n";
                            isUsed = true;
                        }
                    }
                }
                if (isUsed)
                {
                    OpenMessageBox(appList);
                }

            }
            catch (Exception)
            {
                //generic error trapping
            }
            // An exception during the check leaves isUsed as set so far, so a failed load counts
            // as not in use.
            return isUsed;
        }

        /// <summary>
        /// OnNext, runs as a web skin hook attached to the next button on the 
        /// first license details selection page
        /// </summary>
        /// <returns></returns>
        public Result OnNext()
        {
            Result ret = Result.Success;

            string defaultPath = m_DEFAULTPATH;
            // Must parse as an integer; values outside 1 to 4 fall through and return Success.
            int buttonSetting = int.Parse((string)GetControlValue(GetDecoratedName("rbaLicenseDetail1")));
            string className = (string)GetStateValue("ClassName");
            string classDescription = (string)GetStateValue("Description");

            switch (buttonSetting)
            {
                case 1: // create a new page from defaults.
                    ret = CallChildApplet("Welririx.Core.AgencyUtils.CreateDetailPageWizard", new EventDelegate(DetailCreatePageClosed), m_CREATEPAGETITLE, "Welririx.CDR.BusinessLicense.Endorsement", "Welririx.CDR.BusinessLicense.LicenseEndorsementDetailsPopupApplet", defaultPath);
                    break;
                case 2: // edit the existing page
                    if (className.Length > 0)
                    {
                        ret = CallChildApplet("Welririx.Content.Editor.PageEditorApplet", new EventDelegate(DetailEditPageClosed), false, className, m_EDITPAGETITLE, classDescription);
                    }
                    break;
                case 3: // select an existing page
                    ret = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseEndorsementDetailsPopupApplet", new EventDelegate(SelectDetailPageClosed));                   
                    break;
                case 4: // Save the page and return to Edit Page

                    //Check to see if the page is used by an existing endorsement type
                    if (className.Length > 0)
                    {
                        // Return slots: [0] the class name when still in use, [1] 1 or
                        // DialogResult.Delete, [2] the class name to delete. Delete is only sent
                        // when no other endorsement type uses the page.
                        object[] retVal = { "", 1, "" };
                        if (!IsPageInUse(className))
                        {
                            retVal[1] = (int)DialogResult.Delete;
                            retVal[2] = className;
                        }
                        else
                        {
                            retVal[0] = className;
                        }
                        CloseModalView(retVal);
                    }

                    break;
            }

            return ret;
        }

      

        /// <summary>
        /// The event handler for the detail page edit popup
        /// </summary>
        /// <param name="val"> passed pagename * status (0 - user hit save and apply to agency, 1 - close) * passed description</param>
        /// <returns></returns>
        public Result DetailEditPageClosed(params object[] val)
        {
            Result ret = Result.Success;
            return ret;
        }

        public Result SelectDetailPageClosed(params object[] val)
        {
            Result ret = Result.Success;
            object[] retVal = { "", 3 };
            // Closes only when a namespace and a class name both came back; slot [1] is 3 here and
            // 1 after create. For example "Welririx.CDR.BusinessLicense" and "Endorsement" join to
            // "Welririx.CDR.BusinessLicense.Endorsement".
            if (val.Length > 0 && val[0].ToString().Length > 0 && val[1].ToString().Length > 0)
            {
                // Concat with the class term, back to full term
                retVal[0] = val[0].ToString() + "." + val[1].ToString();
                CloseModalView(retVal);
            }
            return ret;

        }


        protected override void CleanUpStateSettings()
        {
            // Clears the keys InitView saved so the next run starts fresh.
            base.CleanUpStateSettings();
            this.ClearStateValue("RadioBtnSetting");
            this.ClearStateValue("ClassName");
            this.ClearStateValue("Description");
            this.ClearStateValue("LicenseTypeKey");
            

        }
        
        /// <summary>
        /// Event handler for when the creation of a new detail page is closed
        /// </summary>
        /// <param name="val"> passed pagename (null returned value = operation aborted) </param>
        /// <returns></returns>
        public Result DetailCreatePageClosed(params object[] val)
        {
            Result ret = Result.Success;
            object[] retVal = { "", 1 };
            // Same join as SelectDetailPageClosed; the null check keeps an aborted create from
            // closing the wizard.
            if (val.Length > 0 && val[0] != null && val[0].ToString().Length > 0 && val[1].ToString().Length > 0)
            {
                // Concat with the class term, back to full term
                retVal[0] = val[0].ToString() + "." + val[1].ToString();
                CloseModalView(retVal);
            }
            return ret;
        }


    }
}
