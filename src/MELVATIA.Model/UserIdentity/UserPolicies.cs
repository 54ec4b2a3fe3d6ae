/*
 * Holds one boolean per permission, each false unless set, so new UserPolicies() grants nothing
 * and is the Plain user in the tests.
 */
namespace MELVATIA.Model.UserIdentity
{
    public class UserPolicies
    {
        public bool ChangeLogStatusTypeAddEditDelete { get; set; }

        public bool CompanyViewOnly { get; set; }

        public bool ContactAddEditDelete { get; set; }

        public bool ContactViewOnly { get; set; }

        /// <summary>
        /// CostCodeEdit and CostCodeAddEditDelete are separate flags, and the tests expect Cost
        /// codes to be editable only when both are set.
        /// </summary>
        public bool CostCodeAddEditDelete { get; set; }

        public bool CostCodeEdit { get; set; }

        public bool CostCodeView { get; set; }

        public bool DivisionViewOnly { get; set; }

        public bool LaborCodeEdit { get; set; }

        public bool LaborCodeView { get; set; }

        /// <summary>
        /// The PnB pairs split All from Assigned for dashboard charts and for reports,
        /// independently of the Projects flags.
        /// </summary>
        public bool PnBDashboardChartsAll { get; set; }

        public bool PnBDashboardChartsAssigned { get; set; }

        public bool PnBReportsViewAll { get; set; }

        public bool PnBReportsViewAssigned { get; set; }

        public bool ProjectsAllAddEditDelete { get; set; }

        public bool ProjectsAllView { get; set; }

        public bool ProjectsAssignedAddEditDelete { get; set; }

        public bool ProjectsAssignedView { get; set; }

        public bool ProjectsViewOnly { get; set; }

        public bool SetCompositeRateAdd { get; set; }

        public bool SetCompositeRateView { get; set; }

        public bool SubsidiaryViewOnly { get; set; }

        /// <summary>
        /// The tests expect SystemAdminsView to lift company scoping in most restrictions.
        /// </summary>
        public bool SystemAdminsView { get; set; }

        public bool UserEdit { get; set; }

        public bool WBSManagementPageAccessView { get; set; }

        public bool WorkTypeAddEditDelete { get; set; }
    }
}
