/*
 * Narrows entity queries to the rows the current user may see or change, as extension methods on
 * UserPermissionService that read its UserPolicies and UserClaimModel. Each method adds filters to
 * the IQueryable it is given and returns it, so nothing runs until the caller enumerates the
 * result. Most methods let a system-admin view flag, or IsAdmin in several cases, skip company
 * scoping. For everyone else they keep the claim's CompanyId and then use policy flags to choose
 * one of three results: all of the company's rows, only rows the user created or is an active team
 * member on, or no rows. The viewOnly argument lets view-level policies admit rows that edit-level
 * policies would refuse.
 */
using System.Linq;

using MELVATIA.Model;
using MELVATIA.Model.Enums;
using MELVATIA.Model.UserIdentity;

namespace MELVATIA.Infrastructure.UserIdentity
{
    /// <summary>
    /// Callers use these as ups.RoleRestrictX(query, ...), so the same permission service state
    /// feeds every filter built from it.
    /// </summary>
    public static class UserPermissionServiceRoleRestrict
    {
        #region Common
        /// <summary>
        /// Non-system-admins see only their company's customers. Losing Contact add/edit/delete
        /// matters only when the user also has a view-only flag. Example: with ContactViewOnly and
        /// no ContactAddEditDelete, viewOnly=true returns company customers and viewOnly=false
        /// returns none. A user with none of these flags still gets company rows for edit.
        /// </summary>
        public static IQueryable<Customer> RoleRestrictCustomers(this UserPermissionService ups, IQueryable<Customer> query, bool viewOnly)
        {
            if (!ups.UserPolicies.SystemAdminsView)
            {
                // The company filter comes first, so the later branch can only narrow it further.
                query = query.Where(w => w.CompanyId == ups.UserClaimModel.CompanyId);  //Same Company

                if (!ups.UserClaimModel.UserPolicies.ContactAddEditDelete)  //Does not have Contact Add/Edit/Delete Security Settings
                {
                    //No Contact Add/Edit/Delete Security allowed
                    if (ups.UserClaimModel.UserPolicies.ProjectsViewOnly || ups.UserClaimModel.UserPolicies.ContactViewOnly)
                    {
                        //Have Projects View Only or Contact View Only
                        if (!viewOnly)
                        {
                            //If not viewOnly then should not display any

                            query = query.Where(w => false);
                        }
                    }
                }
            }

            return query;
        }

        /// <summary>
        /// Non-system-admins get at most their own company row. With CompanyViewOnly, any non-view
        /// request returns nothing.
        /// </summary>
        public static IQueryable<Company> RoleRestrictCompanies(this UserPermissionService ups, IQueryable<Company> query, bool viewOnly)
        {
            if (!ups.UserPolicies.SystemAdminsView)
            {
                if (ups.UserClaimModel.UserPolicies.CompanyViewOnly && !viewOnly)
                {
                    query = query.Where(w => false);
                }
                else
                {
                    query = query.Where(w => w.Id == ups.UserClaimModel.CompanyId);
                }
            }

            return query;
        }

        /// <summary>
        /// Roles are not company-scoped here and ignore SystemAdminsView. For granting, only the
        /// claim's grantable IDs are allowed, and a missing RoleData or list gives no rows. Outside
        /// granting, viewOnly returns every role and edit returns none. Example: grantingRoles=true
        /// with RoleData null falls to the else branch and yields empty.
        /// </summary>
        public static IQueryable<Role> RoleRestrictRoles(this UserPermissionService ups, IQueryable<Role> query, bool grantingRoles, bool viewOnly)
        {
            if (grantingRoles && ups.UserClaimModel.RoleData != null && ups.UserClaimModel.RoleData.GrantableRoleIds != null)    //For Assign Role Page
            {
                // If GrantableRoleIds is empty, Contains never matches, so the result is also
                // empty.
                query = query.Where(w => ups.UserClaimModel.RoleData.GrantableRoleIds.Contains(w.RoleId));
            }
            else if (grantingRoles || !viewOnly)
            {
                query = query.Where(w => false);
            }

            // The ordering by Level applies in every branch, including the empty ones.
            return query.OrderBy(o => o.Level);
        }

        /// <summary>
        /// Company scoping applies to every caller here, system admins included, and no policy flag
        /// is checked.
        /// </summary>
        public static IQueryable<RoleConfigurationLookup> RoleRestrictRoleConfigurationLookups(this UserPermissionService ups, IQueryable<RoleConfigurationLookup> query, bool viewOnly)
        {
            query = query.Where(w => w.CompanyId == ups.UserClaimModel.CompanyId);

            return query;
        }

        /// <summary>
        /// Files are scoped to the caller's company in every case, with no system-admin bypass.
        /// </summary>
        public static IQueryable<MELVATIAFile> RoleRestrictMELVATIAFiles(this UserPermissionService ups, IQueryable<MELVATIAFile> query, bool viewOnly)
        {
            query = query.Where(w => w.CompanyId == ups.UserClaimModel.CompanyId);

            return query;
        }

        /// <summary>
        /// Viewing shows live users in the company. Editing with UserEdit shows every company user,
        /// soft-deleted ones included. Without UserEdit, edit narrows to the user's own record.
        /// Example: viewOnly=false without UserEdit returns one row at most, the caller's.
        /// </summary>
        public static IQueryable<User> RoleRestrictUsers(this UserPermissionService ups, IQueryable<User> query, bool allowMCAAdmin, bool viewOnly)
        {
            if (!ups.UserPolicies.SystemAdminsView)
            {
                if (viewOnly)
                {
                    query = query.Where(w => w.AuditFields.DeletedDateTime == null);

                    if (allowMCAAdmin)
                    {
                        // allowMCAAdmin also admits users whose CompanyId is null, meaning users
                        // tied to no company.
                        query = query.Where(w => w.CompanyId == ups.UserClaimModel.CompanyId || w.CompanyId == null);   //Same Company
                    }
                    else
                    {
                        query = query.Where(w => w.CompanyId == ups.UserClaimModel.CompanyId);   //Same Company
                    }
                }
                else if (!viewOnly && ups.UserPolicies.UserEdit)
                {
                    query = query.Where(x => x.CompanyId == ups.UserClaimModel.CompanyId);
                }
                else
                {
                    // This fallback still lets a user reach their own record when no broader
                    // policy applies.
                    query = query.Where(w => w.UserId == ups.UserClaimModel.UserId);
                }
            }

            return query;
        }
        #endregion

        #region Project Specific

        /// <summary>
        /// Within the company, "all" access comes from ProjectsAllAddEditDelete, or from
        /// ProjectsAllView on a view request. Otherwise the assigned flags allow created-or-member
        /// projects, and anything else is empty. Example: only ProjectsAllView with viewOnly=false
        /// fails both tests and returns no projects.
        /// </summary>
        public static IQueryable<Project> RoleRestrictProjects(this UserPermissionService ups, IQueryable<Project> query, bool viewOnly)
        {
            if (!ups.UserPolicies.SystemAdminsView)
            {
                query = query.Where(x => x.CompanyId == ups.UserClaimModel.CompanyId);
                if (!ups.UserPolicies.ProjectsAllAddEditDelete && !(ups.UserPolicies.ProjectsAllView && viewOnly))
                {
                    if (ups.UserPolicies.ProjectsAssignedAddEditDelete || (ups.UserPolicies.ProjectsAssignedView && viewOnly))
                    {
                        // Membership counts only team rows with neither DeletedDateTime nor
                        // InactivatedDateTime set. The creator qualifies even without a team row.
                        query = query.Where(x => x.AuditFields.CreatedById == ups.UserClaimModel.UserId || x.ProjectTeamMembers.Where(p => p.AuditFields.DeletedDateTime == null && p.AuditFields.InactivatedDateTime == null).Any(y => y.UserId == ups.UserClaimModel.UserId));
                    }
                    else
                    {
                        query = query.Where(x => false);
                    }
                }
            }

            return query;
        }

        /// <summary>
        /// This has the same shape as RoleRestrictProjects but is driven by the dashboard chart
        /// flags, PnBDashboardChartsAll and PnBDashboardChartsAssigned, which are checked the same
        /// way for view and edit.
        /// </summary>
        public static IQueryable<Project> RoleRestrictProjectsForDashboard(this UserPermissionService ups, IQueryable<Project> query, bool viewOnly)
        {
            if (!ups.UserPolicies.SystemAdminsView)
            {
                query = query.Where(x => x.CompanyId == ups.UserClaimModel.CompanyId);
                if (!ups.UserPolicies.PnBDashboardChartsAll)
                {
                    if (ups.UserPolicies.PnBDashboardChartsAssigned)
                    {
                        query = query.Where(x => x.AuditFields.CreatedById == ups.UserClaimModel.UserId || x.ProjectTeamMembers.Where(p => p.AuditFields.DeletedDateTime == null && p.AuditFields.InactivatedDateTime == null).Any(y => y.UserId == ups.UserClaimModel.UserId));
                    }
                    else
                    {
                        query = query.Where(x => false);
                    }
                }
            }

            return query;
        }

        /// <summary>
        /// This has the same shape again, using PnBReportsViewAll and PnBReportsViewAssigned to
        /// decide between all, assigned and no projects.
        /// </summary>
        public static IQueryable<Project> RoleRestrictProjectsForReports(this UserPermissionService ups, IQueryable<Project> query, bool viewOnly)
        {
            if (!ups.UserPolicies.SystemAdminsView)
            {
                query = query.Where(x => x.CompanyId == ups.UserClaimModel.CompanyId);
                if (!ups.UserPolicies.PnBReportsViewAll)
                {
                    if (ups.UserPolicies.PnBReportsViewAssigned)
                    {
                        query = query.Where(x => x.AuditFields.CreatedById == ups.UserClaimModel.UserId || x.ProjectTeamMembers.Where(p => p.AuditFields.DeletedDateTime == null && p.AuditFields.InactivatedDateTime == null).Any(y => y.UserId == ups.UserClaimModel.UserId));
                    }
                    else
                    {
                        query = query.Where(x => false);
                    }
                }
            }

            return query;
        }

        /// <summary>
        /// Deleted or inactivated cards are dropped for every caller before the admin check.
        /// Company and team membership are then read through the card's Project, using the same
        /// project policy rules.
        /// </summary>
        public static IQueryable<ContactCard> RoleRestrictProjectContactCards(this UserPermissionService ups, IQueryable<ContactCard> query, bool viewOnly)
        {
            query = query.Where(x => x.AuditFields.DeletedDateTime == null && x.AuditFields.InactivatedDateTime == null);
            if (!ups.UserPolicies.SystemAdminsView)
            {
                query = query.Where(x => x.Project.CompanyId == ups.UserClaimModel.CompanyId);
                if (!ups.UserPolicies.ProjectsAllAddEditDelete && !(ups.UserPolicies.ProjectsAllView && viewOnly))
                {
                    if (ups.UserPolicies.ProjectsAssignedAddEditDelete || (ups.UserPolicies.ProjectsAssignedView && viewOnly))
                    {
                        // CreatedById here is the card's own creator, not the project's, so a user
                        // sees cards they wrote even on projects where they are not a team member.
                        query = query.Where(x => x.AuditFields.CreatedById == ups.UserClaimModel.UserId || x.Project.ProjectTeamMembers.Where(p => p.AuditFields.DeletedDateTime == null && p.AuditFields.InactivatedDateTime == null).Any(y => y.UserId == ups.UserClaimModel.UserId));
                    }
                    else
                    {
                        query = query.Where(x => false);
                    }
                }
            }

            return query;
        }

        /// <summary>
        /// Unlike the project and card filters, the bypass here is UserClaimModel.IsAdmin rather
        /// than SystemAdminsView. A user holding one flag but not the other is treated differently
        /// here than in RoleRestrictProjects.
        /// </summary>
        public static IQueryable<ChangeLog> RoleRestrictChangeLogs(this UserPermissionService ups, IQueryable<ChangeLog> query, bool viewOnly)
        {
            query = query.Where(x => x.AuditFields.DeletedDateTime == null && x.AuditFields.InactivatedDateTime == null);
            if (!ups.UserClaimModel.IsAdmin)
            {
                query = query.Where(x => x.Project.CompanyId == ups.UserClaimModel.CompanyId);
                if (!ups.UserPolicies.ProjectsAllAddEditDelete && !(ups.UserPolicies.ProjectsAllView && viewOnly))
                {
                    if (ups.UserPolicies.ProjectsAssignedAddEditDelete || (ups.UserPolicies.ProjectsAssignedView && viewOnly))
                    {
                        query = query.Where(x => x.AuditFields.CreatedById == ups.UserClaimModel.UserId || x.Project.ProjectTeamMembers.Where(p => p.AuditFields.DeletedDateTime == null && p.AuditFields.InactivatedDateTime == null).Any(y => y.UserId == ups.UserClaimModel.UserId));
                    }
                    else
                    {
                        query = query.Where(x => false);
                    }
                }
            }

            return query;
        }

        /// <summary>
        /// Change orders follow the change log rules exactly: live rows only, an IsAdmin bypass,
        /// and company and team read through the parent Project.
        /// </summary>
        public static IQueryable<ChangeOrder> RoleRestrictChangeOrders(this UserPermissionService ups, IQueryable<ChangeOrder> query, bool viewOnly)
        {
            query = query.Where(x => x.AuditFields.DeletedDateTime == null && x.AuditFields.InactivatedDateTime == null);
            if (!ups.UserClaimModel.IsAdmin)
            {
                query = query.Where(x => x.Project.CompanyId == ups.UserClaimModel.CompanyId);
                if (!ups.UserPolicies.ProjectsAllAddEditDelete && !(ups.UserPolicies.ProjectsAllView && viewOnly))
                {
                    if (ups.UserPolicies.ProjectsAssignedAddEditDelete || (ups.UserPolicies.ProjectsAssignedView && viewOnly))
                    {
                        query = query.Where(x => x.AuditFields.CreatedById == ups.UserClaimModel.UserId || x.Project.ProjectTeamMembers.Where(p => p.AuditFields.DeletedDateTime == null && p.AuditFields.InactivatedDateTime == null).Any(y => y.UserId == ups.UserClaimModel.UserId));
                    }
                    else
                    {
                        query = query.Where(x => false);
                    }
                }
            }

            return query;
        }

        /// <summary>
        /// Notes reach their company and team through ChangeLog.Project, two navigation steps,
        /// while the creator check uses the note's own CreatedById.
        /// </summary>
        public static IQueryable<ChangeLogNote> RoleRestrictChangeLogNotes(this UserPermissionService ups, IQueryable<ChangeLogNote> query, bool viewOnly)
        {
            query = query.Where(x => x.AuditFields.DeletedDateTime == null && x.AuditFields.InactivatedDateTime == null);
            if (!ups.UserClaimModel.IsAdmin)
            {
                query = query.Where(x => x.ChangeLog.Project.CompanyId == ups.UserClaimModel.CompanyId);
                if (!ups.UserPolicies.ProjectsAllAddEditDelete && !(ups.UserPolicies.ProjectsAllView && viewOnly))
                {
                    if (ups.UserPolicies.ProjectsAssignedAddEditDelete || (ups.UserPolicies.ProjectsAssignedView && viewOnly))
                    {
                        query = query.Where(x => x.AuditFields.CreatedById == ups.UserClaimModel.UserId || x.ChangeLog.Project.ProjectTeamMembers.Where(p => p.AuditFields.DeletedDateTime == null && p.AuditFields.InactivatedDateTime == null).Any(y => y.UserId == ups.UserClaimModel.UserId));
                    }
                    else
                    {
                        query = query.Where(x => false);
                    }
                }
            }

            return query;
        }
        #endregion

        #region Pages and Pops
        #region Maintenance
        /// <summary>
        /// System admins see every company's subsidiaries, with deleted ones hidden only on view.
        /// Others view live company rows. Editing, without SubsidiaryViewOnly, includes the
        /// company's deleted rows, and otherwise returns none.
        /// </summary>
        public static IQueryable<Subsidiary> RoleRestrictSubsidiaries(this UserPermissionService ups, IQueryable<Subsidiary> query, bool viewOnly)
        {
            if (ups.UserPolicies.SystemAdminsView)
            {
                if (viewOnly)
                {
                    query = query.Where(x => x.AuditFields.DeletedDateTime == null);
                }
            }
            else if (viewOnly)
            {
                query = query.Where(x => x.CompanyId == ups.UserClaimModel.CompanyId && x.AuditFields.DeletedDateTime == null);
            }
            else if (!viewOnly && !ups.UserClaimModel.UserPolicies.SubsidiaryViewOnly)
            {
                query = query.Where(x => x.CompanyId == ups.UserClaimModel.CompanyId);
            }
            else
            {
                query = query.Where(w => false);
            }

            return query;
        }

        /// <summary>
        /// Company ownership comes through the parent Subsidiary. On view, a division is hidden if
        /// either it or its subsidiary is deleted, so the deletion of a subsidiary hides all of its
        /// divisions.
        /// </summary>
        public static IQueryable<Division> RoleRestrictDivisions(this UserPermissionService ups, IQueryable<Division> query, bool viewOnly)
        {
            if (ups.UserPolicies.SystemAdminsView)
            {
                if (viewOnly)
                {
                    query = query.Where(x => x.AuditFields.DeletedDateTime == null && x.Subsidiary.AuditFields.DeletedDateTime == null);
                }
            }
            else if (viewOnly)
            {
                query = query.Where(x => x.Subsidiary.CompanyId == ups.UserClaimModel.CompanyId && x.AuditFields.DeletedDateTime == null && x.Subsidiary.AuditFields.DeletedDateTime == null);
            }
            else if (!viewOnly && !ups.UserClaimModel.UserPolicies.DivisionViewOnly)
            {
                query = query.Where(x => x.Subsidiary.CompanyId == ups.UserClaimModel.CompanyId);
            }
            else
            {
                query = query.Where(w => false);
            }

            return query;
        }

        /// <summary>
        /// Non-admins always get live company rows. Edit requests also need WorkTypeAddEditDelete,
        /// or nothing is returned.
        /// </summary>
        public static IQueryable<WorkTypeLookup> RoleRestrictWorkTypeLookups(this UserPermissionService ups, IQueryable<WorkTypeLookup> query, bool viewOnly)
        {
            if (!ups.UserPolicies.SystemAdminsView)
            {
                query = query.Where(x => x.CompanyId == ups.UserClaimModel.CompanyId && x.AuditFields.DeletedDateTime == null);

                if (!viewOnly)
                {
                    if (viewOnly || !ups.UserPolicies.WorkTypeAddEditDelete)
                    {
                        query = query.Where(w => false);
                    }
                }
            }

            return query;
        }

        /// <summary>
        /// The CodeType filter applies first. Then per-type view or edit flags are checked, then
        /// company scope. Labor view passes with either LaborCodeView or
        /// WBSManagementPageAccessView. Example: a non-admin with CostCodeEdit but not
        /// CostCodeAddEditDelete editing Cost codes passes the switch but is emptied at the final
        /// check. Code types other than Cost and Labor skip the switch entirely.
        /// </summary>
        public static IQueryable<CostCodeLookup> RoleRestrictCostCodeLookups(this UserPermissionService ups, IQueryable<CostCodeLookup> query, bool viewOnly, CodeTypeEnum codeType)
        {
            query = query.Where(w => w.CodeType == codeType);
            switch (codeType)
            {
                case CodeTypeEnum.Cost:
                    if (viewOnly && !ups.UserPolicies.CostCodeView)
                    {
                        query = query.Where(w => false);
                    }

                    if (!viewOnly && !ups.UserPolicies.CostCodeEdit)
                    {
                        query = query.Where(w => false);
                    }

                    break;
                case CodeTypeEnum.Labor:
                    if (viewOnly && !ups.UserPolicies.LaborCodeView && !ups.UserPolicies.WBSManagementPageAccessView)
                    {
                        query = query.Where(w => false);
                    }

                    if (!viewOnly && !ups.UserPolicies.LaborCodeEdit)
                    {
                        query = query.Where(w => false);
                    }

                    break;
            }

            // This check comes after the switch, so even system admins must hold the per-type
            // flags above.
            if (!ups.UserPolicies.SystemAdminsView)
            {
                query = query.Where(x => x.CompanyId == ups.UserClaimModel.CompanyId && x.AuditFields.DeletedDateTime == null);

                if (!viewOnly)
                {
                    // CostCodeAddEditDelete is required only for Cost edits. Labor edits depend on
                    // LaborCodeEdit alone.
                    if (viewOnly || (codeType == CodeTypeEnum.Cost && !ups.UserPolicies.CostCodeAddEditDelete))
                    {
                        query = query.Where(w => false);
                    }
                }
            }

            return query;
        }

        /// <summary>
        /// This follows the work-type pattern: live company rows for non-admins, and edit also
        /// needs ChangeLogStatusTypeAddEditDelete.
        /// </summary>
        public static IQueryable<ChangeLogStatusTypeLookup> RoleRestrictChangeLogStatusTypeLookups(this UserPermissionService ups, IQueryable<ChangeLogStatusTypeLookup> query, bool viewOnly)
        {
            if (!ups.UserPolicies.SystemAdminsView)
            {
                query = query.Where(x => x.CompanyId == ups.UserClaimModel.CompanyId && x.AuditFields.DeletedDateTime == null);

                if (!viewOnly)
                {
                    if (viewOnly || !ups.UserPolicies.ChangeLogStatusTypeAddEditDelete)
                    {
                        query = query.Where(w => false);
                    }
                }
            }

            return query;
        }

        /// <summary>
        /// Tags check no policy flags. Non-admins get live company tags for both view and edit.
        /// System admins see everything, and deleted tags are hidden only on view.
        /// </summary>
        public static IQueryable<Tag> RoleRestrictTags(this UserPermissionService ups, IQueryable<Tag> query, bool viewOnly)
        {
            if (ups.UserPolicies.SystemAdminsView)
            {
                if (viewOnly)
                {
                    query = query.Where(x => x.AuditFields.DeletedDateTime == null);
                }
            }
            else
            {
                query = query.Where(x => x.CompanyId == ups.UserClaimModel.CompanyId && x.AuditFields.DeletedDateTime == null);
            }

            return query;
        }
        #endregion Maintenance

        /// <summary>
        /// Deleted or inactivated rates are dropped for all callers, and IsAdmin skips the rest.
        /// Others are scoped through the Project's company and need SetCompositeRateAdd, or
        /// SetCompositeRateView on a view request. Example: only SetCompositeRateView with
        /// viewOnly=false returns no rates.
        /// </summary>
        public static IQueryable<CompositeRate> RoleRestrictCompositeRates(this UserPermissionService ups, IQueryable<CompositeRate> query, bool viewOnly)
        {
            query = query.Where(x => x.AuditFields.DeletedDateTime == null && x.AuditFields.InactivatedDateTime == null);
            if (!ups.UserClaimModel.IsAdmin)
            {
                query = query.Where(x => x.Project.CompanyId == ups.UserClaimModel.CompanyId);

                if (!ups.UserPolicies.SetCompositeRateAdd && !(ups.UserPolicies.SetCompositeRateView && viewOnly))
                {
                    query = query.Where(x => false);
                }
            }

            return query;
        }
        #endregion Pages and Pops
    }
}
