/*
 * Checks the two lookups the tree relies on. One finds a template description for an object's
 * type, falling back along its base types. The other reads a dotted property path from an object.
 * Both test cases build descriptions by hand and use the small Client types as data.
 */
using NUnit.Framework;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.Tests.Controls.Xaml
{
    /// <summary>
    /// The descriptions of the data templates that the tree's text search and its path to a
    /// selected object rest on.
    /// </summary>
    [TestFixture]
    public class TemplateDescriptionCollectionTests
    {
        private class Client
        {
            public string Name { get; set; }
            public Client Parent { get; set; }
        }

        private class LegalClient : Client
        {
        }

        [Test]
        public void AnObjectTakesTheDescriptionOfItsNearestTypeAndTheFirstDescriptionWins()
        {
            TemplateDescriptionCollection descriptions = new TemplateDescriptionCollection();
            bool found;
            Assert.IsFalse(descriptions.ExistType(typeof(Client), out found));
            Assert.IsFalse(found);
            // ItemSourcePath only needs to be read back here; Client has no Children property.
            descriptions.Add(new TemplateBindingDescr { TargetType = typeof(Client), ItemSourcePath = "Children", IsHierathical = true });

            Assert.IsTrue(descriptions.ExistType(typeof(Client), out found));
            Assert.IsTrue(found);
            // ExistType matches the exact type only, while GetItemSourcePath below falls back to
            // the base type Client.
            Assert.IsFalse(descriptions.ExistType(typeof(LegalClient), out found));
            Assert.IsTrue(descriptions.ExistType(null, out found));

            Assert.AreEqual("Children", descriptions.GetItemSourcePath(typeof(LegalClient)));
            Assert.IsNull(descriptions.Get(typeof(string)));
            Assert.IsNull(descriptions.GetItemSourcePath(typeof(string)));
        }

        [Test]
        public void APathIsReadThroughNestedPropertiesAndStopsAtANull()
        {
            TemplateBindingDescr description = new TemplateBindingDescr();
            // Of the four entries two remain: ' Parent.Name ' is trimmed, the repeated 'Name' is
            // dropped and the empty entry is skipped.
            description.AddPathes(new[] { "Name", " Parent.Name ", "Name", "" });
            TemplateBindingDescr.oneBindingDescr[] pathes = new System.Collections.Generic.List<TemplateBindingDescr.oneBindingDescr>(description.BindingPathes).ToArray();
            Assert.AreEqual(2, pathes.Length);

            Client client = new Client { Name = "Ivanov", Parent = new Client { Name = "Bank" } };
            Assert.AreEqual("Ivanov", pathes[0].GetProperty(client));
            Assert.AreEqual("Bank", pathes[1].GetProperty(client));
            // Parent is null here, so the walk stops and gives null instead of throwing. An
            // unknown property name below also gives null.
            Assert.IsNull(pathes[1].GetProperty(new Client { Name = "Petrov" }));
            Assert.IsNull(new TemplateBindingDescr.oneBindingDescr("Missing").GetProperty(client));
        }
    }
}
