/*
 * Tests for objects of type 920: an XML round trip and a merge, each run for id 4 and handed to
 * ObjectTestsBase.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.Financial;
using QUARATOR.Object.Tests.ObjectTestsForTransfer;

namespace QUARATOR.Object.Tests
{
    public class AccountTests
    {

        /// <summary>
        /// Yields every stored id of type 920 as NUnit test case data.
        /// </summary>
        static List<TestCaseData> GetAllGroupAccounts()
        {
            return ObjectTestsBase.GetAllObjectsIdByType(920L);
        }

        [TestCase(4, Description = "Групповое имя счета")]
        public static void AccountXmlTest(decimal id)
        {
            ObjectTestsBase.XmlTest(920L, id, true);
        }


        [TestCase(4, Description = "Групповое имя счета")]
        public static void AccountMegreTest(decimal id)
        {
            ObjectTestsBase.MergeTest(920L, id);

        }

    }


}
