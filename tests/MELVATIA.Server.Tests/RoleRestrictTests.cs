/*
 * Checks the restriction methods of UserPermissionService against small in-memory queryables,
 * always acting as user 7 in company 1. Four shared projects cover the cases that matter: created
 * by the user, joined as an active team member, left with only deleted or inactivated memberships,
 * and owned by another company. Each assertion builds a service with one set of policies and
 * compares the filtered sequence, in order, with the expected items. The project fixtures are
 * instance fields, so xUnit rebuilds them for each test, while Plain and Sysadmin are static and
 * shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MELVATIA.Infrastructure.UserIdentity;
using MELVATIA.Model;
using MELVATIA.Model.Enums;
using MELVATIA.Model.UserIdentity;
using Xunit;

namespace MELVATIA.Server.Tests
{
    public class RoleRestrictTests
    {
        /// <summary>
        /// The acting user's id, also used as the creator and member id in the fixtures, so every
        /// ownership match depends on it.
        /// </summary>
        private const int Me = 7;

        /// <summary>
        /// No policies and IsAdmin false: the baseline, which the tests expect to see the least.
        /// </summary>
        private static readonly UserPermissionService Plain = Service(new UserPolicies());

        /// <summary>
        /// Only SystemAdminsView is set, with IsAdmin false. Most tests expect it to reach other
        /// companies' items, but not role configuration lookups or files.
        /// </summary>
        private static readonly UserPermissionService Sysadmin = Service(new UserPolicies { SystemAdminsView = true });

        /// <summary>
        /// Expression-bodied, so every use builds a new AuditFields and no two fixtures share one
        /// instance.
        /// </summary>
        private static AuditFields Deleted => new AuditFields { DeletedDateTime = DateTime.Now };

        private static AuditFields Inactivated => new AuditFields { InactivatedDateTime = DateTime.Now };

        /// <summary>
        /// The nested initializer sets CreatedById on the AuditFields instance that Project already
        /// created, instead of replacing it.
        /// </summary>
        private readonly Project created = new Project { CompanyId = 1, AuditFields = { CreatedById = Me } };

        /// <summary>
        /// The collection initializer adds to the default list, and this membership has no deletion
        /// or inactivation time.
        /// </summary>
        private readonly Project member = new Project { CompanyId = 1, ProjectTeamMembers = { new ProjectTeamMember { UserId = Me } } };

        /// <summary>
        /// Two memberships for user 7, one deleted and one inactivated, and no active one.
        /// Assigned-only services are expected to skip this project, while all-project services
        /// keep it.
        /// </summary>
        private readonly Project formerMember = new Project { CompanyId = 1, ProjectTeamMembers = { new ProjectTeamMember { UserId = Me, AuditFields = Deleted }, new ProjectTeamMember { UserId = Me, AuditFields = Inactivated } } };

        /// <summary>
        /// Created by user 7 but in company 2, so only the company check can exclude it.
        /// </summary>
        private readonly Project otherCompany = new Project { CompanyId = 2, AuditFields = { CreatedById = Me } };

        /// <summary>
        /// Builds a new array on each access, in this order. Assert.Equal compares element by
        /// element, so the expected arrays follow this order, and Projects still matches Projects.
        /// </summary>
        private IQueryable<Project> Projects => new[] { created, member, formerMember, otherCompany }.AsQueryable();

        /// <summary>
        /// Every service acts as user 7 in company 1; isAdmin and roleData are opt-in, so most
        /// calls differ only in their policies.
        /// </summary>
        private static UserPermissionService Service(UserPolicies policies, bool isAdmin = false, RoleData roleData = null)
        {
            return new UserPermissionService(new UserClaimModel { UserId = Me, CompanyId = 1, IsAdmin = isAdmin, UserPolicies = policies, RoleData = roleData });
        }

        [Fact]
        public void Customers_OfTheCompanyAndNoneToEditForViewOnlyPolicies()
        {
            var own = new Customer { CompanyId = 1 };
            var customers = new[] { own, new Customer { CompanyId = 2 } }.AsQueryable();

            // Sysadmin gets the customers of both companies, even when editing.
            Assert.Equal(customers, Sysadmin.RoleRestrictCustomers(customers, false));
            Assert.Equal(new[] { own }, Service(new UserPolicies { ContactViewOnly = true }).RoleRestrictCustomers(customers, true));
            // ContactViewOnly allows viewing but leaves nothing to edit, not even the company 1
            // customer.
            Assert.Empty(Service(new UserPolicies { ContactViewOnly = true }).RoleRestrictCustomers(customers, false));
            // ProjectsViewOnly also empties the edit set, but adding ContactAddEditDelete brings
            // back the company 1 customer.
            Assert.Empty(Service(new UserPolicies { ProjectsViewOnly = true }).RoleRestrictCustomers(customers, false));
            Assert.Equal(new[] { own }, Service(new UserPolicies { ProjectsViewOnly = true, ContactAddEditDelete = true }).RoleRestrictCustomers(customers, false));
        }

        [Fact]
        public void Companies_OwnAndNoneToEditWithCompanyViewOnly()
        {
            var own = new Company { Id = 1 };
            var companies = new[] { own, new Company { Id = 2 } }.AsQueryable();

            Assert.Equal(companies, Sysadmin.RoleRestrictCompanies(companies, false));
            // Only Id 1, which matches the claims' CompanyId, is expected when viewing;
            // CompanyViewOnly leaves nothing to edit.
            Assert.Equal(new[] { own }, Service(new UserPolicies { CompanyViewOnly = true }).RoleRestrictCompanies(companies, true));
            Assert.Empty(Service(new UserPolicies { CompanyViewOnly = true }).RoleRestrictCompanies(companies, false));
        }

        [Fact]
        public void Roles_GrantableOrAllToViewOrderedByLevel()
        {
            var high = new Role { RoleId = 1, Level = 3 };
            var low = new Role { RoleId = 2, Level = 1 };
            var middle = new Role { RoleId = 3, Level = 2 };
            var roles = new[] { high, low, middle }.AsQueryable();
            var granting = Service(new UserPolicies(), roleData: new RoleData { GrantableRoleIds = new List<int> { 1, 2 } });

            // With the second argument true and the third false, grantable ids 1 and 2 keep high
            // and low, which come out by ascending Level: low (1) before high (3).
            Assert.Equal(new[] { low, high }, granting.RoleRestrictRoles(roles, true, false));
            // Plain has null RoleData, and with both arguments true this call is expected to
            // return nothing rather than fail.
            Assert.Empty(Plain.RoleRestrictRoles(roles, true, true));
            // With the second argument false and the third true, all three roles come back,
            // ordered by Level 1, 2, 3.
            Assert.Equal(new[] { low, middle, high }, Plain.RoleRestrictRoles(roles, false, true));
            // Both arguments false yields nothing, even when roles are grantable.
            Assert.Empty(granting.RoleRestrictRoles(roles, false, false));
        }

        [Fact]
        public void RoleConfigurationLookupsAndFiles_OfTheCompanyEvenForSysadmin()
        {
            var lookup = new RoleConfigurationLookup { CompanyId = 1 };
            var file = new MELVATIAFile { CompanyId = 1 };

            // Even Sysadmin gets only the company 1 item here, and the company 2 item placed first
            // is dropped.
            Assert.Equal(new[] { lookup }, Sysadmin.RoleRestrictRoleConfigurationLookups(new[] { new RoleConfigurationLookup { CompanyId = 2 }, lookup }.AsQueryable(), true));
            Assert.Equal(new[] { file }, Sysadmin.RoleRestrictMELVATIAFiles(new[] { new MELVATIAFile { CompanyId = 2 }, file }.AsQueryable(), true));
        }

        [Fact]
        public void Users_ViewTheCompanyAndEditOnlyWithUserEdit()
        {
            var me = new User { UserId = Me, CompanyId = 1 };
            var colleague = new User { UserId = 8, CompanyId = 1 };
            var deleted = new User { UserId = 9, CompanyId = 1, AuditFields = Deleted };
            // This user has no CompanyId, so it is null. Among the non-Sysadmin calls, only the
            // one with both arguments true returns it.
            var mcaAdmin = new User { UserId = 10 };
            var users = new[] { me, colleague, deleted, mcaAdmin, new User { UserId = 11, CompanyId = 2 } }.AsQueryable();

            // With the second argument false and the third true, only active company 1 users
            // remain; deleted user 9, the company-less user and company 2 user 11 drop out.
            Assert.Equal(new[] { me, colleague }, Plain.RoleRestrictUsers(users, false, true));
            Assert.Equal(new[] { me, colleague, mcaAdmin }, Plain.RoleRestrictUsers(users, true, true));
            // UserEdit with the third argument false returns every company 1 user, including
            // deleted user 9, but not the company-less one.
            Assert.Equal(new[] { me, colleague, deleted }, Service(new UserPolicies { UserEdit = true }).RoleRestrictUsers(users, true, false));
            // Without UserEdit, the same call returns only the acting user.
            Assert.Equal(new[] { me }, Plain.RoleRestrictUsers(users, true, false));
            Assert.Equal(users, Sysadmin.RoleRestrictUsers(users, false, false));
        }

        [Fact]
        public void Projects_AllOrAssignedOfTheCompany()
        {
            var assignedView = Service(new UserPolicies { ProjectsAssignedView = true });

            // Assigned viewing keeps created (CreatedById 7) and member (an active membership);
            // formerMember has only ended memberships, and otherCompany is in company 2.
            Assert.Equal(new[] { created, member }, assignedView.RoleRestrictProjects(Projects, true));
            // A view-only assignment policy leaves nothing to edit.
            Assert.Empty(assignedView.RoleRestrictProjects(Projects, false));
            Assert.Equal(new[] { created, member }, Service(new UserPolicies { ProjectsAssignedAddEditDelete = true }).RoleRestrictProjects(Projects, false));
            // All-project policies still stop at company 1, so otherCompany stays out.
            Assert.Equal(new[] { created, member, formerMember }, Service(new UserPolicies { ProjectsAllView = true }).RoleRestrictProjects(Projects, true));
            Assert.Equal(new[] { created, member, formerMember }, Service(new UserPolicies { ProjectsAllAddEditDelete = true }).RoleRestrictProjects(Projects, false));
            Assert.Equal(Projects, Sysadmin.RoleRestrictProjects(Projects, false));
        }

        [Fact]
        public void ProjectsForDashboardAndReports_AllOrAssignedByTheirOwnPolicies()
        {
            // Dashboard and report filters follow their own All and Assigned flags and give the
            // same fixture results as the project policies; Plain gets nothing from either.
            Assert.Equal(new[] { created, member, formerMember }, Service(new UserPolicies { PnBDashboardChartsAll = true }).RoleRestrictProjectsForDashboard(Projects, true));
            Assert.Equal(new[] { created, member }, Service(new UserPolicies { PnBDashboardChartsAssigned = true }).RoleRestrictProjectsForDashboard(Projects, true));
            Assert.Empty(Plain.RoleRestrictProjectsForDashboard(Projects, true));
            Assert.Equal(new[] { created, member, formerMember }, Service(new UserPolicies { PnBReportsViewAll = true }).RoleRestrictProjectsForReports(Projects, true));
            Assert.Equal(new[] { created, member }, Service(new UserPolicies { PnBReportsViewAssigned = true }).RoleRestrictProjectsForReports(Projects, true));
            Assert.Empty(Plain.RoleRestrictProjectsForReports(Projects, true));
        }

        [Fact]
        public void ProjectRecords_ActiveOfAllOrAssignedProjects()
        {
            // IsAdmin with no policies is the unrestricted service for change logs, change orders
            // and notes, while contact cards use Sysadmin instead.
            var admin = Service(new UserPolicies(), true);

            AssertProjectRecords((p, a) => new ContactCard { Project = p, AuditFields = a }, (ups, q, v) => ups.RoleRestrictProjectContactCards(q, v), Sysadmin);
            AssertProjectRecords((p, a) => new ChangeLog { Project = p, AuditFields = a }, (ups, q, v) => ups.RoleRestrictChangeLogs(q, v), admin);
            AssertProjectRecords((p, a) => new ChangeOrder { Project = p, AuditFields = a }, (ups, q, v) => ups.RoleRestrictChangeOrders(q, v), admin);
            // Notes reach their project only through ChangeLog.Project.
            AssertProjectRecords((p, a) => new ChangeLogNote { ChangeLog = new ChangeLog { Project = p }, AuditFields = a }, (ups, q, v) => ups.RoleRestrictChangeLogNotes(q, v), admin);
        }

        /// <summary>
        /// Shared scenario for record types that hang off a project: make builds a record on a
        /// given project with given audit fields, and restrict calls the filter under test.
        /// </summary>
        private void AssertProjectRecords<T>(Func<Project, AuditFields, T> make, Func<UserPermissionService, IQueryable<T>, bool, IQueryable<T>> restrict, UserPermissionService unrestricted)
        {
            var onCreated = make(created, new AuditFields());
            var onFormer = make(formerMember, new AuditFields());
            // On formerMember but created by user 7, so unlike onFormer it is expected for the
            // assigned viewer.
            var mine = make(formerMember, new AuditFields { CreatedById = Me });
            var onMember = make(member, new AuditFields());
            // Created by user 7 but on the company 2 project; only the unrestricted service
            // returns it.
            var foreign = make(otherCompany, new AuditFields { CreatedById = Me });
            // The two unnamed records are on member but are deleted or inactivated, and no
            // assertion here expects them.
            var records = new[] { onCreated, onFormer, mine, onMember, foreign, make(member, Deleted), make(member, Inactivated) }.AsQueryable();
            var assignedView = Service(new UserPolicies { ProjectsAssignedView = true });

            // Assigned viewing keeps mine through CreatedById and onMember through the project
            // membership. onCreated is dropped even though user 7 created its project, so project
            // creation alone is not expected to count for these records.
            Assert.Equal(new[] { mine, onMember }, restrict(assignedView, records, true));
            Assert.Empty(restrict(assignedView, records, false));
            // All-project editing keeps every active company 1 record, but not foreign, deleted or
            // inactivated ones.
            Assert.Equal(new[] { onCreated, onFormer, mine, onMember }, restrict(Service(new UserPolicies { ProjectsAllAddEditDelete = true }), records, false));
            // The unrestricted service adds foreign but still drops the deleted and inactivated
            // records.
            Assert.Equal(new[] { onCreated, onFormer, mine, onMember, foreign }, restrict(unrestricted, records, false));
        }

        [Fact]
        public void SubsidiariesAndDivisions_OfTheCompanyAndNotDeletedToView()
        {
            var own = new Subsidiary { CompanyId = 1 };
            var deleted = new Subsidiary { CompanyId = 1, AuditFields = Deleted };
            var other = new Subsidiary { CompanyId = 2 };
            var subsidiaries = new[] { own, deleted, other }.AsQueryable();

            // Viewing drops both the deleted subsidiary and the company 2 one.
            Assert.Equal(new[] { own }, Plain.RoleRestrictSubsidiaries(subsidiaries, true));
            // Editing keeps the deleted company 1 subsidiary.
            Assert.Equal(new[] { own, deleted }, Plain.RoleRestrictSubsidiaries(subsidiaries, false));
            // SubsidiaryViewOnly leaves nothing to edit.
            Assert.Empty(Service(new UserPolicies { SubsidiaryViewOnly = true }).RoleRestrictSubsidiaries(subsidiaries, false));
            // Sysadmin viewing spans companies but still hides the deleted subsidiary; Sysadmin
            // editing returns all three.
            Assert.Equal(new[] { own, other }, Sysadmin.RoleRestrictSubsidiaries(subsidiaries, true));
            Assert.Equal(subsidiaries, Sysadmin.RoleRestrictSubsidiaries(subsidiaries, false));

            // Divisions reach their company through Subsidiary, so these reuse the three
            // subsidiaries above.
            var division = new Division { Subsidiary = own };
            var deletedDivision = new Division { Subsidiary = own, AuditFields = Deleted };
            // Active itself but under a deleted subsidiary. It is expected to be hidden when
            // viewing and kept when editing, so viewing honors the parent's deletion too.
            var ofDeleted = new Division { Subsidiary = deleted };
            var otherDivision = new Division { Subsidiary = other };
            var divisions = new[] { division, deletedDivision, ofDeleted, otherDivision }.AsQueryable();

            Assert.Equal(new[] { division }, Plain.RoleRestrictDivisions(divisions, true));
            Assert.Equal(new[] { division, deletedDivision, ofDeleted }, Plain.RoleRestrictDivisions(divisions, false));
            Assert.Empty(Service(new UserPolicies { DivisionViewOnly = true }).RoleRestrictDivisions(divisions, false));
            // Sysadmin views across companies but still drops the deleted division and the one
            // under a deleted parent.
            Assert.Equal(new[] { division, otherDivision }, Sysadmin.RoleRestrictDivisions(divisions, true));
            Assert.Equal(divisions, Sysadmin.RoleRestrictDivisions(divisions, false));
        }

        [Fact]
        public void WorkTypeAndStatusTypeLookups_OfTheCompanyAndEditedOnlyWithTheirPolicy()
        {
            var workType = new WorkTypeLookup { CompanyId = 1 };
            var workTypes = new[] { workType, new WorkTypeLookup { CompanyId = 1, AuditFields = Deleted }, new WorkTypeLookup { CompanyId = 2 } }.AsQueryable();
            var statusType = new ChangeLogStatusTypeLookup { CompanyId = 1 };
            var statusTypes = new[] { statusType, new ChangeLogStatusTypeLookup { CompanyId = 1, AuditFields = Deleted }, new ChangeLogStatusTypeLookup { CompanyId = 2 } }.AsQueryable();

            Assert.Equal(new[] { workType }, Plain.RoleRestrictWorkTypeLookups(workTypes, true));
            // Without WorkTypeAddEditDelete, Plain has nothing to edit.
            Assert.Empty(Plain.RoleRestrictWorkTypeLookups(workTypes, false));
            // With the policy, the deleted company 1 item still stays out of the edit set, unlike
            // with subsidiaries.
            Assert.Equal(new[] { workType }, Service(new UserPolicies { WorkTypeAddEditDelete = true }).RoleRestrictWorkTypeLookups(workTypes, false));
            Assert.Equal(workTypes, Sysadmin.RoleRestrictWorkTypeLookups(workTypes, false));
            // Status type lookups follow the same pattern under ChangeLogStatusTypeAddEditDelete.
            Assert.Equal(new[] { statusType }, Plain.RoleRestrictChangeLogStatusTypeLookups(statusTypes, true));
            Assert.Empty(Plain.RoleRestrictChangeLogStatusTypeLookups(statusTypes, false));
            Assert.Equal(new[] { statusType }, Service(new UserPolicies { ChangeLogStatusTypeAddEditDelete = true }).RoleRestrictChangeLogStatusTypeLookups(statusTypes, false));
            Assert.Equal(statusTypes, Sysadmin.RoleRestrictChangeLogStatusTypeLookups(statusTypes, false));
        }

        [Fact]
        public void CostCodeLookups_OfTheAskedTypeByItsViewAndEditPolicies()
        {
            var cost = new CostCodeLookup { CompanyId = 1, CodeType = CodeTypeEnum.Cost };
            var labor = new CostCodeLookup { CompanyId = 1, CodeType = CodeTypeEnum.Labor };
            var deleted = new CostCodeLookup { CompanyId = 1, CodeType = CodeTypeEnum.Cost, AuditFields = Deleted };
            var other = new CostCodeLookup { CompanyId = 2, CodeType = CodeTypeEnum.Cost };
            var codes = new[] { cost, labor, deleted, other }.AsQueryable();
            // Sets both cost edit flags; the tests expect either flag alone to give nothing to
            // edit.
            var editor = Service(new UserPolicies { CostCodeEdit = true, CostCodeAddEditDelete = true });

            Assert.Equal(new[] { cost }, Service(new UserPolicies { CostCodeView = true }).RoleRestrictCostCodeLookups(codes, true, CodeTypeEnum.Cost));
            // View flags are per code type, so LaborCodeView shows no Cost codes.
            Assert.Empty(Service(new UserPolicies { LaborCodeView = true }).RoleRestrictCostCodeLookups(codes, true, CodeTypeEnum.Cost));
            Assert.Equal(new[] { labor }, Service(new UserPolicies { LaborCodeView = true }).RoleRestrictCostCodeLookups(codes, true, CodeTypeEnum.Labor));
            // WBSManagementPageAccessView also allows viewing Labor codes.
            Assert.Equal(new[] { labor }, Service(new UserPolicies { WBSManagementPageAccessView = true }).RoleRestrictCostCodeLookups(codes, true, CodeTypeEnum.Labor));
            Assert.Empty(Service(new UserPolicies { CostCodeView = true }).RoleRestrictCostCodeLookups(codes, true, CodeTypeEnum.Labor));
            Assert.Equal(new[] { cost }, editor.RoleRestrictCostCodeLookups(codes, false, CodeTypeEnum.Cost));
            Assert.Empty(Service(new UserPolicies { CostCodeEdit = true }).RoleRestrictCostCodeLookups(codes, false, CodeTypeEnum.Cost));
            Assert.Empty(Service(new UserPolicies { CostCodeAddEditDelete = true }).RoleRestrictCostCodeLookups(codes, false, CodeTypeEnum.Cost));
            // The cost flags give nothing for Labor, while LaborCodeEdit alone is enough for it.
            Assert.Empty(editor.RoleRestrictCostCodeLookups(codes, false, CodeTypeEnum.Labor));
            Assert.Equal(new[] { labor }, Service(new UserPolicies { LaborCodeEdit = true }).RoleRestrictCostCodeLookups(codes, false, CodeTypeEnum.Labor));
            // SystemAdminsView with only CostCodeEdit returns every Cost code, including the
            // deleted and company 2 ones, but still not the Labor code.
            Assert.Equal(new[] { cost, deleted, other }, Service(new UserPolicies { SystemAdminsView = true, CostCodeEdit = true }).RoleRestrictCostCodeLookups(codes, false, CodeTypeEnum.Cost));
        }

        [Fact]
        public void Tags_OfTheCompanyAndNotDeleted()
        {
            var own = new Tag { CompanyId = 1 };
            var other = new Tag { CompanyId = 2 };
            var tags = new[] { own, new Tag { CompanyId = 1, AuditFields = Deleted }, other }.AsQueryable();

            // Plain may edit the active company 1 tag without any tag policy.
            Assert.Equal(new[] { own }, Plain.RoleRestrictTags(tags, false));
            // Sysadmin viewing spans companies but drops the deleted tag, while Sysadmin editing
            // returns all three.
            Assert.Equal(new[] { own, other }, Sysadmin.RoleRestrictTags(tags, true));
            Assert.Equal(tags, Sysadmin.RoleRestrictTags(tags, false));
        }

        [Fact]
        public void CompositeRates_ActiveOfTheCompanyWithSetCompositeRatePolicies()
        {
            // Rates reach their company through Project: created is in company 1, and otherCompany
            // is in company 2.
            var rate = new CompositeRate { Project = created };
            var other = new CompositeRate { Project = otherCompany };
            var rates = new[] { rate, other, new CompositeRate { Project = created, AuditFields = Deleted }, new CompositeRate { Project = created, AuditFields = Inactivated } }.AsQueryable();
            var viewer = Service(new UserPolicies { SetCompositeRateView = true });

            // SetCompositeRateView shows only the active company 1 rate and leaves nothing to
            // edit.
            Assert.Equal(new[] { rate }, viewer.RoleRestrictCompositeRates(rates, true));
            Assert.Empty(viewer.RoleRestrictCompositeRates(rates, false));
            Assert.Equal(new[] { rate }, Service(new UserPolicies { SetCompositeRateAdd = true }).RoleRestrictCompositeRates(rates, false));
            // IsAdmin adds the company 2 rate but still drops the deleted and inactivated ones.
            Assert.Equal(new[] { rate, other }, Service(new UserPolicies(), true).RoleRestrictCompositeRates(rates, false));
        }
    }
}
