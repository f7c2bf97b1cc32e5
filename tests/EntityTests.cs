using System;
using SybeDex.BL;
using Xunit;

namespace SybeDex.Tests
{
    public class EntityTests
    {
        [Fact]
        public void MatchDateCombinesDatumAndTijd()
        {
            var match = new MatchBase { Datum = "2026-03-05", Tijd = "14:30" };
            Assert.Equal(new DateTime(2026, 3, 5, 14, 30, 0), match.Date);
        }
    }
}
