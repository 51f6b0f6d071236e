using System;
using Xunit;
using Zalnodor.Music.Analyze;

namespace Zalnodor.Tests
{
    public class SoundNavigatorTests
    {
        [Fact]
        public void GroupsThirteenCategoriesIntoFour()
        {
            var groups = new SoundNavigator.CategoryID4[15];
            for (int i = 0; i <= 14; i++)
            {
                groups[i] = SoundNavigator.Conv13To4((SoundNavigator.CategoryID)i);
            }
            Assert.Equal(new[] { 5, 1, 1, 1, 1, 2, 2, 2, 3, 3, 3, 4, 4, 4, 5 }, Array.ConvertAll(groups, g => (int)g));
        }
    }
}
