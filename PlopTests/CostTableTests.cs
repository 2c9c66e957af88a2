/*
 * Checks that the cost table in IndCost.xml has an entry for every build choice the game can
 * offer. Offered lists the sub types open at one level of a yard, and Walk follows them from level
 * 1 up to level 4, collecting keys of the form "base,sub,level". The first test adds keys for the
 * plain industries, looks each key up with GetCombo and expects none to be null. The second test
 * checks that combinations outside the table give null, and that a failed read keeps the table
 * read before.
 */
using System.Collections.Generic;
using System.Linq;
using PlopLib;
using Xunit;

namespace PlopTests
{
    public class CostTableTests
    {
        // The sub types MainWindow.GetNavalPossibles offers a yard at aLevel holding aSub, with
        // techsteam held so that every choice is listed.
        private static string[] Offered(string aYard, int aLevel, string aSub)
        {
            bool isSub = Industry.IsSubYard(aYard);
            bool isAir = Industry.IsAirYard(aYard);
            // Level 3 offers one choice: the held sub when it is one of the four listed, otherwise
            // "sail". For example "airc" gives ["airc"] and "." gives ["sail"].
            if (aLevel == 3)
                return new[] { new[] { "steam", "sub", "airb", "airc" }.Contains(aSub) ? aSub : "sail" };
            if (aLevel == 2 && aSub == "sub") return new[] { "sub", "saildown" };
            if (aLevel == 2 && aSub == "airc") return new[] { "airc", "airbdown" };
            if (aLevel == 2 && aSub == "steam") return new[] { "steam", "saildown" };
            // At level 2, any other sub, such as "sail" or "airb", is offered by yard kind. A
            // plain ship yard gets "steamup" and "sail".
            if (aLevel == 2)
                return isSub ? new[] { "subup", "sail" } : isAir ? new[] { "aircup", "airb" } : new[] { "steamup", "sail" };
            // Level 1 offers a pair that depends only on the yard kind.
            return isSub ? new[] { "sub", "sail" } : isAir ? new[] { "airc", "airb" } : new[] { "steam", "sail" };
        }

        // Every cost key the dialog asks for this yard from aLevel on; BuildChecks stores the
        // base sub type of an up or down choice on the square.
        private static void Walk(string aYard, int aLevel, string aSub, ISet<string> aAsked)
        {
            // Recursion ends past level 3, so the highest key asked for carries level 4.
            if (aLevel > 3)
                return;
            foreach (string sub in Offered(aYard, aLevel, aSub))
            {
                aAsked.Add(Industry.GetShipYardBaseBaseId(aYard) + "," + sub + "," + (aLevel + 1));
                // Dropping "up" and "down" gives the sub stored on the square, so "steamup"
                // carries on as "steam" and "saildown" as "sail".
                Walk(aYard, aLevel + 1, sub.Replace("up", "").Replace("down", ""), aAsked);
            }
        }

        [Fact]
        public void ShippedTableCostsEveryBuildChoice()
        {
            IndCostList costs = new IndCostList();
            Assert.True(costs.ReadFile("IndCost.xml"));

            ISet<string> asked = new SortedSet<string>();
            // Plain industries have no sub, so their keys use "." at levels 1 to 3.
            foreach (string ind in new[] { "f", "w", "m", "v", "z" })
                for (int level = 1; level <= 3; level++)
                    asked.Add(ind + ",.," + level);
            foreach (string yard in new[] { "ship2_1", "sub3_1", "air2_1" })
                Walk(yard, 1, ".", asked);

            // Missing keys are gathered rather than asserted one by one, so a failure lists every
            // key that has no entry.
            List<string> missing = asked.Where(k =>
            {
                string[] p = k.Split(',');
                return costs.GetCombo(p[0], p[1], int.Parse(p[2])) == null;
            }).ToList();
            Assert.Empty(missing);
        }

        [Fact]
        public void UnknownComboAndMissingFile()
        {
            IndCostList costs = new IndCostList();
            Assert.True(costs.ReadFile("IndCost.xml"));
            // A plain industry at level 4 has no entry, and neither does a sub type on a plain
            // industry.
            Assert.Null(costs.GetCombo("f", ".", 4));
            Assert.Null(costs.GetCombo("f", "sail", 1));

            // Reading a missing file returns false, and the next line shows the entries from the
            // earlier read are still there.
            Assert.False(costs.ReadFile("no_such_file.xml"));
            Assert.NotNull(costs.GetCombo("f", ".", 1));
        }
    }
}
