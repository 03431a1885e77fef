/*
 * Checks the TPS8 module's seeded demo data and how PromoSku totals relate to their PromoSkuVol
 * rows. The constructor runs the module's updaters on a new in-memory store, and xUnit makes a new
 * instance per test, so each test has its own seeded store. Several object spaces share that
 * store, and only committed changes pass between them.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.StateMachine.Xpo;
using DevExpress.Xpo.DB;
using TPS8.Module;
using TPS8.Module.BusinessObjects;
using Xunit;

namespace Tests
{
    public class Tps8Tests
    {
        readonly InMemoryDataStore store = new InMemoryDataStore();

        public Tps8Tests()
        {
            Db.Update(new TPS8Module(), store);
        }

        [Fact]
        public void SeedingCreatesTheDemoDataOnce()
        {
            var os = Db.Space(store);
            Assert.Equal(2, os.GetObjects<Role>().Count);
            Assert.Equal(2, os.GetObjects<User>().Count);
            Assert.Equal("Administrators", os.GetObjects<User>().Single(u => u.UserName == "admin").Roles.Single().Name);
            var brands = os.GetObjects<Brand>();
            Assert.Equal(8, brands.Count);
            // Every brand has between 2 and 9 skus, which bounds the TPS8 sku grid in
            // CynolorWinTests.
            Assert.All(brands, b => Assert.InRange(b.Skus.Count, 2, 9));
            Assert.Equal(5, os.GetObjects<Term>().Count);
            var channels = os.GetObjects<Channel>();
            Assert.Equal(7, channels.Count);
            Assert.All(channels, c => Assert.InRange(c.Companies.Count, 2, 20));
            Assert.Equal(9, os.GetObjects<WorkflowStatus>().Count);
            Assert.Equal(9, os.GetObjects<XpoState>().Count);
            var promoMachine = os.FindObject<XpoStateMachine>(CriteriaOperator.Parse("Name = 'Promo Status'"));
            Assert.Equal(7, promoMachine.States.Count);
            Assert.Equal("Draft", promoMachine.StartState.Caption);
            // From Draft, the Promo machine allows only Approved and Cancelled.
            Assert.Equal(new[] { "Approved", "Cancelled" }, promoMachine.StartState.Transitions.Select(t => t.TargetState.Caption));
            Assert.Equal(2, os.FindObject<XpoStateMachine>(CriteriaOperator.Parse("Name = 'Sku Status'")).States.Count);

            var promo = os.GetObjects<Promo>().Single();
            Assert.Equal(-4000, promo.PromoTerms.Single().Value);
            Assert.Equal(TermScope.Setup, promo.PromoTerms.Single().Term.Scope);
            Assert.Equal(2, promo.Companies.Count);
            Assert.Equal(3, promo.PromoSkus.Count);
            // Three PromoSkus × 62 rows each make 186.
            Assert.Equal(186, os.GetObjects<PromoSkuVol>().Count);

            // A second update must leave every one of these counts unchanged.
            var counts = new[] { Db.Count<Promo>(store), Db.Count<Brand>(store), Db.Count<Sku>(store), Db.Count<Term>(store), Db.Count<Channel>(store),
                Db.Count<Company>(store), Db.Count<WorkflowStatus>(store), Db.Count<XpoState>(store), Db.Count<XpoStateMachine>(store) };
            Db.Update(new TPS8Module(), store);
            Assert.Equal(counts, new[] { Db.Count<Promo>(store), Db.Count<Brand>(store), Db.Count<Sku>(store), Db.Count<Term>(store), Db.Count<Channel>(store),
                Db.Count<Company>(store), Db.Count<WorkflowStatus>(store), Db.Count<XpoState>(store), Db.Count<XpoStateMachine>(store) });
        }

        [Fact]
        public void PromoSkuTotalsAreSumsOfTheRowsAfterLoad()
        {
            // Totals stored by one commit are not trusted by the next load.
            var stored = Db.Space(store);
            // Each of the 62 rows carries 200 base volume.
            Assert.All(stored.GetObjects<PromoSku>(), p => Assert.Equal(200 * 62, p.BaseVol));
            stored.CommitChanges();
            var added = Db.Space(store);
            var extra = added.CreateObject<PromoSkuVol>();
            extra.BaseVol = 50;
            added.GetObjects<PromoSku>().First().Vols.Add(extra);
            added.CommitChanges();

            var os = Db.Space(store);
            // The 50-unit row committed by the other space is counted once the totals are loaded
            // again.
            Assert.Equal(200 * 62 + 50, os.GetObjects<PromoSku>().First().BaseVol);
            extra = os.GetObjects<PromoSkuVol>().Single(v => v.BaseVol == 50);
            // os never commits, so this delete stays local. The 50-unit row remains in the store
            // for the last check.
            os.Delete(extra);
            foreach (var promoSku in os.GetObjects<Promo>().Single().PromoSkus)
            {
                promoSku.UpdateVol(false, VolType.Base);
                Assert.Equal(200 * 62, promoSku.BaseVol);
                Assert.Equal(promoSku.Vols.Sum(v => v.UpliftVol), promoSku.UpliftVol);
                Assert.Equal(0, promoSku.ActualVol);
            }
            var first = os.GetObjects<Promo>().Single().PromoSkus.First();
            var row = first.Vols.First();
            row.ProjectVol = 7;
            os.Delete(first.Vols[1]);
            first.UpdateVol(true, VolType.Base);
            // With the second row deleted, 61 rows of 200 remain. The test expects the ProjectVol
            // total to be 7, the value set on the first row.
            Assert.Equal(200 * 61, first.BaseVol);
            Assert.Equal(7, first.ProjectVol);
            // Uplift is only recomputed when asked for, while ProjectVol follows every call.
            first.UpdateVol(false, VolType.Uplift);
            var uplift = first.UpliftVol;
            row.ProjectVol = 9;
            row.UpliftVol += 1000;
            first.UpdateVol(false, VolType.Project);
            Assert.Equal(9, first.ProjectVol);
            Assert.Equal(uplift, first.UpliftVol);
            first.UpdateVol(false, VolType.Uplift);
            Assert.Equal(uplift + 1000, first.UpliftVol);

            // A save that changes only the SKU link, reading no total, keeps the stored totals.
            var relinked = Db.Space(store);
            var line = relinked.GetObjects<PromoSku>().First();
            line.Sku = relinked.GetObjects<Sku>().First(s => s != line.Sku);
            relinked.CommitChanges();
            // The stored sum is the three seeded totals of 200 × 62 plus the 50-unit row committed
            // earlier.
            Assert.Equal(3 * 200 * 62 + 50.0, relinked.Session.Evaluate<PromoSku>(CriteriaOperator.Parse("Sum(_BaseVol)"), null));
        }
    }
}
