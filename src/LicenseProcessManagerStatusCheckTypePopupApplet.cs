using System;
using System.Data;
using System.Xml;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.BusinessLicense
{
    /// <summary>
    /// Summary description for LicenseProcessManagerStatusCheckTypePopupApplet.
    /// </summary>
    public class LicenseProcessManagerStatusCheckTypePopupApplet : ChildVisualApplet
    {
        public LicenseProcessManagerStatusCheckTypePopupApplet() : base() 
        {
        }

        /// <summary>
        /// Returns the address of the popup
        /// </summary>
        protected override string PageUrl 
        {
            get 
            {
                // This page differs from the "AllCheckTypes" page used by
                // LicenseProcessManagerCheckTypePopupApplet.
                return PagePath + "/LicenseProcessManagerCheckTypePopup.aspx";
            }
        }

        /// <summary>
        /// Call back method that retrieves the applet information from the object's state popup settings object.
        /// It would only be triggered if this applet is a modal window.
        /// </summary>
        protected override Result RetrieveStateSettings()
        {
            Result result = base.RetrieveStateSettings();

                
            return result;
        }


        /// <summary>
        /// Call back method that save the current applet settings into the object's state popup settings object.
        /// Note here that this call back method will save the current state of the applet into the applet state object
        /// for the page that is calling the popup.
        /// This call back method is overridden here to handle the saving of this applet's information. It would only
        /// be triggered if this applet is a modal window.
        /// </summary>
        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
        }

        /// <summary>
        /// Call back method that cleans up the state's settings used on the current page.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            // Clears the owner saved by InitView.
            ClearStateValue("owner");
            ClearStateValue("ProcessStateKey");
        }

        /// <summary>
        /// Call back method that set the control values. This is called when first load on a page if the IsFirstLoad property is true.
        /// App should ensures that all control values are defined accordingly.
        /// </summary>
        /// <returns>Result indicating the operation succeeded or failed.</returns>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            try
            {

                result = base.SetDefaultValues();

            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Returns Modal Window setting
        /// </summary>
        /// <param name="sOwner">Full name of the calling Component</param>
        /// <returns>A Result indicating the operation succeeded or failed.</returns>
        public Result InitView(string sOwner)
        {
            Result result = Result.Success;
            try
            {
                // The window is 600 by 286. sOwner is a moniker, and its family and component
                // names select the XML file and node read in InitialLoad.
                result = base.OpenModalWindow(PageUrl, 600, 286, "Check Type Popup");
                SaveStateValue("owner", sOwner);
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Reads &lt;ServerApplication.Path&gt;/&lt;family&gt;.statuschecks. For example, family
        /// "Licensing" gives ".../Licensing.statuschecks". Each "check" child of the COMPONENT
        /// whose name is the owner's component name becomes one row.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            //get state process grid
            string owner = (string)GetStateValue("owner");

            LicenseProcessManagerCheckTypePopup LPMpage = Page as LicenseProcessManagerCheckTypePopup;

            // Create the table for the list of check types
            DataTable table = new DataTable();
            table.Columns.Add("gcCheckTypeId");
            table.Columns.Add("gcCheckType");
            table.Columns.Add("gcTableName");

            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities.
            doc.XmlResolver = null;

            string sFamilyName = Moniker.GetFamilyName(owner);

            string sFilePath = ServerApplication.Path + "/" + sFamilyName + ".statuschecks";

            // A missing or malformed file becomes an error Result instead of an exception, and the
            // grid is then not filled.
            try { doc.Load(sFilePath); }
            catch (Exception e)
            { result = new Result(21, ResultSeverity.Error, e.Message); }

            if (result.IsSuccess)
            {
                string sComponentName = Moniker.GetCompName(owner);

                XmlNode node = XmlUtils.FindSubNode(doc, "HANSENSTATUSCHECKS/FAMILIES/FAMILY/COMPONENT", "name", sComponentName);
                // If no component matches, the grid still receives the empty table.
                if (node != null)
                {
                    DataRow row;
                    foreach (XmlNode stateNode in node.ChildNodes)
                    {
                        // Element names are compared case-insensitively.
                        if (stateNode.Name.ToLower() == "check")
                        {
                            row = table.NewRow();
                            // Every check element must have id, name and table attributes. A
                            // missing one makes GetNamedItem return null, and .Value then throws.
                            row["gcCheckTypeId"] = stateNode.Attributes.GetNamedItem("id").Value;
                            row["gcCheckType"] = stateNode.Attributes.GetNamedItem("name").Value;
                            row["gcTableName"] = stateNode.Attributes.GetNamedItem("table").Value;
                            table.Rows.Add(row);
                        }
                    }
                }
                LPMpage.SelectionGrid.AddData(table);
            }
            return result;

        }

        public Result OnCheckTypeSelect()
        {
            //Get grid control
            GridState gstate = (GridState)GetControlValue("gCheckTypes");
            
            //Close this Popup page and pass the gridState
            return CloseModalView(gstate);
        }
    }
}
