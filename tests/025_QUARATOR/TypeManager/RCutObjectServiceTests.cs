/*
 * Checks two static rules of RCutObjectService. The first picks a free name by appending the first
 * unused number in parentheses. The second lists which stored objects conflict with a loaded one
 * by identifier, name or guid, and each conflict carries every flag that matched.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// The service through which a loaded object finds its conflicts with the objects of the database and
    /// takes a free name.
    /// </summary>
    [TestFixture]
    public class RCutObjectServiceTests
    {
        [Test]
        public void NextNameTakesTheFirstFreeNumberAndReplacesTheNumberTheNameHad()
        {
            bool changed;
            // The taken names mix letter case and include null. Because "report (2)" still blocks
            // number 2, the comparison ignores case, and the null entry causes no failure.
            var taken = new List<string> { "Report", "Report (1)", "report (2)", null };

            Assert.AreEqual("Report (3)", RCutObjectService.NextFreeName("Report", taken, out changed));
            Assert.IsTrue(changed);
            // A name that already ends in a number has that number replaced, not a second number
            // appended.
            Assert.AreEqual("Report (3)", RCutObjectService.NextFreeName("Report (1)", taken, out changed));
            Assert.AreEqual("Other (1)", RCutObjectService.NextFreeName("Other", taken, out changed));
        }

        [Test]
        public void ConflictsListEachStoredObjectMetByIdNameOrGuidWithAllItsFlags()
        {
            var byIdAndName = new CutObject(5, 616, "g-1") { Name = "Plan", Tag = "REP5" };
            var byGuid = new CutObject(7, 616, "G-2") { Name = "Other", Tag = "7" };
            var unrelated = new CutObject(8, 616, "g-3") { Name = "Third", Tag = "8" };
            var stored = new List<CutObject> { byIdAndName, byGuid, unrelated };

            // The first stored object matches by Tag and by name ignoring case, the second by guid
            // ignoring case, and the third by nothing. So two conflicts come back, in stored
            // order.
            var conflicts = RCutObjectService.FindConflicts(
                new Tuple<object, long, string, string>("REP5", 616, "plan", "g-2"), stored);

            Assert.AreEqual(2, conflicts.Count);
            Assert.AreSame(byIdAndName, conflicts[0].ObjectReference);
            Assert.AreEqual(RConflictType.SameID | RConflictType.SameName, conflicts[0].ConflictType);
            Assert.AreSame(byGuid, conflicts[1].ObjectReference);
            Assert.AreEqual(RConflictType.SameGuid, conflicts[1].ConflictType);
        }

        [Test]
        public void AnObjectWithoutNameOrGuidConflictsOnlyByItsIdentifier()
        {
            // Null and empty names and guids must not match each other. Only the stored object
            // whose identifier is 6 conflicts, and only by SameID.
            var stored = new List<CutObject> { new CutObject(5, 102, null), new CutObject(6, 102, "") };

            var conflicts = RCutObjectService.FindConflicts(new Tuple<object, long, string, string>(6m, 102, null, ""), stored);

            Assert.AreEqual(1, conflicts.Count);
            Assert.AreEqual(RConflictType.SameID, conflicts[0].ConflictType);
        }
    }
}
