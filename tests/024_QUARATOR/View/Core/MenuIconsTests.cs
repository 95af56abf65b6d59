using System.Drawing;
using NUnit.Framework;
using Icons = QUARATOR.View.Core.Properties.Resources;

namespace QUARATOR.Tests.View.Core
{
    /// <summary>
    /// The icons of the menu items, read by name from the assembly's resources: the folder icon that
    /// the named lists of choice show, and no icon for a name that the set does not hold.
    /// </summary>
    [TestFixture]
    public class MenuIconsTests
    {
        [Test]
        public void AnIconIsReadByItsNameAndAnUnknownNameGivesNone()
        {
            Assert.IsInstanceOf<Bitmap>(Icons.Folder);
            Assert.IsNull(Icons.ResourceManager.GetObject("NoSuchIcon"));
        }
    }
}
