/*
 * Seeds reference and sample data once the schema is updated: roles and users, brands, SKUs per
 * brand, one Term per TermScope, sales channels, companies per channel, workflow statuses, state
 * machines for Promo and Sku, and finally one sample promotion. The call order matters, because
 * later steps read what earlier ones saved: SKUs need brands, companies need channels, states need
 * workflow statuses, and the promotion needs the Setup term, two companies and three SKUs. Each
 * step first looks for existing data, so a rerun adds nothing that is already there. A shared
 * Random drives the SKU and company counts and the uplift volumes, so these differ between
 * databases.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.Xpo;

using DevExpress.ExpressApp.StateMachine;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.StateMachine.Xpo;
using DevExpress.ExpressApp.StateMachine.Utils;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Updating;
using TPS8.Module.BusinessObjects;
using DevExpress.ExpressApp.Security;
using System.Collections.Generic;
using System.Configuration;

namespace TPS8.Module.DatabaseUpdate {
    public class Updater : ModuleUpdater {
        public Updater(IObjectSpace objectSpace, Version currentDBVersion) :
            base(objectSpace, currentDBVersion) {
        }
        /// <summary>
        /// Stays null until UpdateDatabaseAfterUpdateSchema assigns it, so CreateSku, CreateCompany
        /// and CreatePromo may only run after that assignment.
        /// </summary>
        Random rnd = null;

        public override void UpdateDatabaseAfterUpdateSchema() {
            base.UpdateDatabaseAfterUpdateSchema();

            // Seeding from the millisecond gives at most 1000 distinct sequences, and runs that
            // start on the same millisecond produce identical counts and volumes.
            rnd = new Random(DateTime.Now.Millisecond);
            CreateUser();
            CreateBrand();
            CreateSku();
            CreateTerm();
            CreateChannel();
            CreateCompany();
            CreateWorkflowStatus();
            CreateStateMachine();
            // Runs last because it takes the first two companies and the first three SKUs by
            // index.
            CreatePromo();
        }

        /// <summary>
        /// Builds one sample promotion, but only if no Promo exists yet; a database that already
        /// holds any promotion is left unchanged.
        /// </summary>
        void CreatePromo() {
            List<Promo> promos = base.ObjectSpace.GetObjects<Promo>().ToList();
            if (promos.Count == 0) {
                Promo p = base.ObjectSpace.CreateObject<Promo>();

                // The month is not zero-padded: March gives a code ending in "-M3".
                p.PromoCode = string.Format("P{0}-M{1}", DateTime.Now.Year, DateTime.Now.Month);
                p.Description = "annual promotion";
                p.StartDate = DateTime.Today.AddDays(5);
                // The promotion starts five days from today and ends thirty days after that, so
                // the inclusive day loop below covers 31 dates.
                p.EndDate = p.StartDate.AddDays(30);

                PromoTerm pterm = base.ObjectSpace.CreateObject<PromoTerm>();
                pterm.Scope = TermScope.Setup;
                // Relies on CreateTerm having saved a Setup term; this promo line uses -4000
                // instead of that term's default of -2500.
                pterm.Term = base.ObjectSpace.FindObject<Term>(new BinaryOperator("Scope", TermScope.Setup));
                pterm.Value = -4000.00;
                pterm.Description = "2 Pages leaflet x 3000";
                p.PromoTerms.Add(pterm);

                List<Company> companies = base.ObjectSpace.GetObjects<Company>().ToList();
                // Takes the first two companies in whatever order GetObjects returns them;
                // CreateCompany creates at least two per channel, so the list has enough.
                for (int i = 0; i < 2; i++) p.Companies.Add(companies[i]);

                IList<Sku> skus = base.ObjectSpace.GetObjects<Sku>().ToList();
                // Three SKUs are attached; CreateSku creates at least two per brand across eight
                // brands, so indices 0 to 2 exist.
                for (int i = 0; i < 3; i++) {
                    PromoSku psku = base.ObjectSpace.CreateObject<PromoSku>();
                    psku.Sku = skus[i];
                    p.PromoSkus.Add(psku);

                    // Each SKU gets one row per company per day: 31 days times 2 companies gives
                    // 62 rows, and 186 across the three SKUs.
                    for (DateTime dt = p.StartDate; dt <= p.EndDate; dt = dt.AddDays(1)) {
                        foreach (Company c in p.Companies) {
                            PromoSkuVol vol = base.ObjectSpace.CreateObject<PromoSkuVol>();
                            vol.Company = c;
                            vol.Date = dt;
                            // The upper bound of Next is exclusive, so uplift ranges from 100 to
                            // 999, while the base stays fixed at 200.
                            vol.UpliftVol = rnd.Next(100, 1000);
                            vol.BaseVol = 200;
                            psku.Vols.Add(vol);
                        }
                    }
                }
            }
            base.ObjectSpace.CommitChanges();
        }

        /// <summary>
        /// Ensures that two roles and two users exist. Each is looked up by name and created only
        /// when missing.
        /// </summary>
        void CreateUser() {
            // Create admin role.
            Role adminRole = base.ObjectSpace.FindObject<Role>(new BinaryOperator("Name", SecurityStrategy.AdministratorRoleName));
            if (adminRole == null) {
                adminRole = base.ObjectSpace.CreateObject<Role>();
                adminRole.Name = SecurityStrategy.AdministratorRoleName;
                adminRole.Email = "Administrators@tradeapp.example";
                adminRole.IsAdministrative = true;
            }

            Role userRole = base.ObjectSpace.FindObject<Role>(new BinaryOperator("Name", "UserRole"));
            if (userRole == null) {
                userRole = base.ObjectSpace.CreateObject<Role>();
                userRole.Email = "ALL_Users@consultfirm.example";
                userRole.Name = "UserRole";
            }

            User user0 = base.ObjectSpace.FindObject<User>(new BinaryOperator("UserName", "admin"));
            if (user0 == null) {
                user0 = base.ObjectSpace.CreateObject<User>();
                user0.UserName = "admin";
                user0.Email = "admin@tradeapp.example";
                // Set the password from the AdminPassword setting. If a password is not assigned, the user cannot log in into the application.
                string adminPassword = ConfigurationManager.AppSettings["AdminPassword"];
                if (adminPassword != null) user0.SetPassword(adminPassword);
                // Roles are linked only when the user is new, so an existing admin who lost this
                // role does not get it back.
                user0.Roles.Add(adminRole);
            }
            User user1 = base.ObjectSpace.FindObject<User>(new BinaryOperator("UserName", "user"));
            if (user1 == null) {
                user1 = base.ObjectSpace.CreateObject<User>();
                user1.UserName = "user";
                user1.Email = "user@tradeapp.example";
                // Set the password from the UserPassword setting. If a password is not assigned, the user cannot log in into the application.
                string userPassword = ConfigurationManager.AppSettings["UserPassword"];
                if (userPassword != null) user1.SetPassword(userPassword);
                user1.Roles.Add(userRole);
            }
            base.ObjectSpace.CommitChanges(); //This line persists created object(s).
        }

        /// <summary>
        /// Brands are matched by exact name, and only the missing ones are created; the non-ASCII
        /// name is stored exactly as written.
        /// </summary>
        void CreateBrand() {
            string[] brandNames = new string[] { "Kraft", "NesCafe", "白蘭氏", 
                "Mars", "m&m", "Jello", "Campbell's", "Pringles" };
            foreach (string s in brandNames) {
                Brand brand = base.ObjectSpace.FindObject<Brand>(new BinaryOperator("BrandName", s));

                if (brand == null) {
                    brand = base.ObjectSpace.CreateObject<Brand>();
                    brand.BrandName = s;
                }
            }
            base.ObjectSpace.CommitChanges();
        }

        void CreateSku() {
            var brands = base.ObjectSpace.GetObjects<Brand>().ToList();
            foreach (var brand in brands) {
                // Treats a brand as seeded if any SKU code starts with its name. Single quotes are
                // doubled so they survive inside the criteria literal: Campbell's becomes
                // 'Campbell''s%'.
                Sku sku = base.ObjectSpace.FindObject<Sku>(CriteriaOperator.Parse("SkuCode like '" + brand.BrandName.Replace("'", "''") + "%'"));
                if (sku == null) {
                    // Next(2, 10) yields 2 to 9, so each new brand gets between two and nine SKUs.
                    int n = rnd.Next(2, 10);
                    for (int j = 1; j <= n; j++) {
                        // The "000" format pads to three digits, giving codes such as "Kraft -
                        // Sku001".
                        string skuCode = string.Format("{0} - Sku{1}", brand.BrandName, j.ToString("000"));
                        Sku newSku = base.ObjectSpace.CreateObject<Sku>();
                        newSku.Brand = brand;
                        newSku.SkuCode = skuCode;
                        newSku.Description = newSku.SkuCode;
                    }
                }
            }

            base.ObjectSpace.CommitChanges();
        }

        void CreateTerm() {
            // Walks every TermScope value, so adding a member to the enum adds a lookup here;
            // without a matching case below, the new Term is saved with only its Scope set.
            foreach (TermScope ts in Enum.GetValues(typeof(TermScope))) {
                Term t = base.ObjectSpace.FindObject<Term>(new BinaryOperator("Scope", ts));

                if (t == null) {
                    t = base.ObjectSpace.CreateObject<Term>();
                    t.Scope = ts;
                    switch (ts) {
                        case TermScope.PerCase:
                            t.Description = "12 Dollars Discount Per Case";
                            // Every seeded default is negative except Upfront's, which is
                            // positive.
                            t.DefaultValue = -12;
                            t.UOM = TermUOM.Dollars;
                            break;
                        case TermScope.PromoRebate:
                            t.Description = "10,000 Dollars Bonus";
                            t.DefaultValue = -10000;
                            t.UOM = TermUOM.Dollars;
                            break;
                        case TermScope.RetailRebate:
                            t.Description = "0.25 Dollars Discount Per Unit";
                            t.DefaultValue = -0.25;
                            t.UOM = TermUOM.Dollars;
                            break;
                        case TermScope.Setup:
                            t.Description = "1 Page Leaflet x 4000";
                            t.DefaultValue = -2500.00;
                            t.UOM = TermUOM.Dollars;
                            break;
                        case TermScope.Upfront:
                            t.Description = "Distributor Onboard Fee";
                            t.DefaultValue = 10000.00;
                            t.UOM = TermUOM.Dollars;
                            break;
                    }
                }
                // Commits inside the loop, so each Term is saved before the next scope is looked
                // up.
                base.ObjectSpace.CommitChanges();
            }
        }

        void CreateChannel() {
            string[] channelNames = new string[] { "WholeSales", 
                "Direct Sales", "Retail Sales", "Events", 
                "On Line Sales", "Mail Order Sales", "Sales Reps/Agents"};
            foreach (string s in channelNames) {
                GroupOperator criteria = new GroupOperator();
                criteria.Operands.Add(new BinaryOperator("Name", s));
                // A channel counts as present only on an exact Name match; new channels reuse the
                // name as their description.
                Channel channel = base.ObjectSpace.FindObject<Channel>(criteria);

                if (channel == null) {
                    channel = base.ObjectSpace.CreateObject<Channel>();
                    channel.Name = s;
                    channel.Description = s;

                }

            }
            base.ObjectSpace.CommitChanges();
        }

        void CreateCompany() {
            var channels = base.ObjectSpace.GetObjects<Channel>().ToList();

            foreach (var channel in channels) {
                // Uses a parameter for the pattern, so channel names need no quote escaping. Any
                // company whose name starts with the channel name marks that channel as done.
                Company company = base.ObjectSpace.FindObject<Company>(CriteriaOperator.Parse("Name like ?", channel.Name + "%"));
                if (company == null) {
                    // n is 1 to 19, and the inclusive loop from 0 to n creates n+1 companies, so
                    // each channel gets 2 to 20; for example, n=1 gives Company000 and Company001.
                    int n = rnd.Next(1, 20);
                    for (int j = 0; j <= n; j++) {
                        Company c = base.ObjectSpace.CreateObject<Company>();
                        c.Name = channel.Name + " - Company" + j.ToString("000");
                        // Adding the company to the channel's collection is what ties it to that
                        // channel.
                        channel.Companies.Add(c);
                    }
                }

            }

            base.ObjectSpace.CommitChanges();
        }

        /// <summary>
        /// Seeds the nine status/description pairs only when the table is empty; a partial set is
        /// not topped up.
        /// </summary>
        void CreateWorkflowStatus() {
            string[][] originalValues = new string[][]{
                new string[]{"Draft", "Initial Proposal."}, 
                new string[] {"Approved", "Approved by Manager."},
                new string[] {"Cancelled", "Cancelled."},
                new string[] {"Running", "Promotion in progress."},
                new string[] {"Completed", "Promotion finished."},
                new string[] {"Reviewed", "Performance Reviewed."},
                new string[] {"Archived", "Archived"},
                new string[] {"Active", "Active"},
                new string[] {"Inactive", "Inactive"}};

            var dataOriginal = base.ObjectSpace.GetObjects<WorkflowStatus>().ToList();

            if (dataOriginal.Count == 0) {
                // GetLength(0) on this jagged array is the number of pairs, which is nine.
                for (int i = 0; i < originalValues.GetLength(0); i++) {
                    WorkflowStatus wfs = base.ObjectSpace.CreateObject<WorkflowStatus>();
                    wfs.Status = originalValues[i][0];
                    wfs.Description = originalValues[i][1];
                }
            }
            base.ObjectSpace.CommitChanges();
        }

        /// <summary>
        /// Creates the states once, then a Promo machine and a Sku machine, each only if no machine
        /// with that name exists. It must run after CreateWorkflowStatus, because every state is
        /// linked to the status with the same name.
        /// </summary>
        void CreateStateMachine() {
            // create few states
            string[] statuses = new string[] { 
                "Draft", 
                "Approved",
                "Running",
                "Cancelled",
                "Completed",
                "Reviewed",
                "Archived",
                "Active",
                "Inactive"
            };

            // States are created only when no XpoState exists at all, so a database with even one
            // state gets none of these.
            if (base.ObjectSpace.FindObject<XpoState>(null) == null) {
                foreach (string s in statuses) {
                    WorkflowStatus wfs = base.ObjectSpace.FindObject<WorkflowStatus>(CriteriaOperator.Parse(string.Format("Status = '{0}'", s)));
                    XpoState state = base.ObjectSpace.CreateObject<XpoState>();
                    state.Caption = s;
                    // The marker ties the state to the WorkflowStatus found above, which is null
                    // if no status has that name.
                    state.Marker = new MarkerObject(wfs);
                }
                // The machines below find their states by query, which sees committed objects only.
                base.ObjectSpace.CommitChanges();
            }


            XpoStateMachine promoMachine = base.ObjectSpace.FindObject<XpoStateMachine>(CriteriaOperator.Parse("Name = 'Promo Status'"));
            if (promoMachine == null) {
                // create default XpoStateMachine for Promo.
                promoMachine = base.ObjectSpace.CreateObject<XpoStateMachine>();
                promoMachine.Name = "Promo Status";
                // The machine drives Promo objects and stores the current state in their Status
                // property.
                promoMachine.TargetObjectType = typeof(Promo);
                promoMachine.StatePropertyName = new StringObject("Status");
                promoMachine.Active = true;
                promoMachine.ExpandActionsInDetailView = true;
                
                string[] captions = new string[] { 
                    "Draft",
                    "Approved",
                    "Running",
                    "Cancelled",
                    "Completed",
                    "Reviewed",
                    "Archived"
                };


                foreach (string s in captions) {
                    // Each caption must match a committed state; state.Caption on the next line
                    // fails if the lookup returns null.
                    XpoState state = base.ObjectSpace.FindObject<XpoState>(CriteriaOperator.Parse("Caption = '" + s + "'"));
                    promoMachine.States.Add(state);
                    // Draft is where every new Promo starts.
                    if (state.Caption == "Draft") promoMachine.StartState = state;
                }

                // setup all possible transitions between states.
                XpoState draft = promoMachine.States.First(c => c.Caption == "Draft");
                XpoState approved = promoMachine.States.First(c => c.Caption == "Approved");
                XpoState running = promoMachine.States.First(c => c.Caption == "Running");
                XpoState cancelled = promoMachine.States.First(c => c.Caption == "Cancelled");
                XpoState completed = promoMachine.States.First(c => c.Caption == "Completed");
                XpoState reviewed = promoMachine.States.First(c => c.Caption == "Reviewed");
                XpoState archived = promoMachine.States.First(c => c.Caption == "Archived");

                // Flow: Draft goes to Approved or Cancelled, Approved to Running or Cancelled,
                // Running to Completed, Completed to Reviewed or Archived, and Reviewed and
                // Cancelled to Archived. Archived has no outgoing transition, and Running cannot
                // be cancelled. The last argument orders the transitions leaving each state.
                draft.AddTransition(approved, approved.Caption, 0);
                draft.AddTransition(cancelled, cancelled.Caption, 1);
                approved.AddTransition(running, running.Caption, 0);
                approved.AddTransition(cancelled, cancelled.Caption, 1);
                running.AddTransition(completed, completed.Caption, 0);
                completed.AddTransition(reviewed, reviewed.Caption, 0);
                completed.AddTransition(archived, archived.Caption, 1);
                reviewed.AddTransition(archived, archived.Caption, 0);
                cancelled.AddTransition(archived, archived.Caption, 0);

            }

            XpoStateMachine skuMachine = base.ObjectSpace.FindObject<XpoStateMachine>(CriteriaOperator.Parse("Name = 'Sku Status'"));
            if (skuMachine == null) {
                // create default XpoStateMachine for Sku.
                skuMachine = base.ObjectSpace.CreateObject<XpoStateMachine>();
                skuMachine.Name = "Sku Status";
                // The same pattern drives Sku objects through their Status property, with only
                // Active and Inactive.
                skuMachine.TargetObjectType = typeof(Sku);
                skuMachine.StatePropertyName = new StringObject("Status");
                skuMachine.Active = true;
                skuMachine.ExpandActionsInDetailView = true;
                
                string[] captions = new string[] { 
                    "Active",
                    "Inactive"
                };

                foreach (string s in captions) {
                    XpoState state = base.ObjectSpace.FindObject<XpoState>(CriteriaOperator.Parse("Caption = '" + s + "'"));
                    skuMachine.States.Add(state);
                    if (state.Caption == "Active") skuMachine.StartState = state;
                }

                // setup all possible transitions between states.
                XpoState active = skuMachine.States.First(c => c.Caption == "Active");
                XpoState inactive = skuMachine.States.First(c => c.Caption == "Inactive");

                // The two states toggle back and forth, and new SKUs start as Active.
                active.AddTransition(inactive, inactive.Caption, 0);
                inactive.AddTransition(active, active.Caption, 0);
            }
            // One commit saves both machines and all transitions together.
            base.ObjectSpace.CommitChanges();
        }

        /// <summary>
        /// Nothing is seeded before the schema update; this override only calls the base.
        /// </summary>
        public override void UpdateDatabaseBeforeUpdateSchema() {
            base.UpdateDatabaseBeforeUpdateSchema();
        }
    }
}
