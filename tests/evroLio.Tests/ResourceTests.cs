/*
 * Builds a mortar mix from two priced resources held in a floor, then checks that CalculatePHB
 * sets the mix's prices from its component rows.
 */
using cJkBasicObject;
using Xunit;

namespace evroLio.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void MixPriceIsTheSumOfItsComponents()
        {
            var floor = new cValidFloor();
            floor.AddTolRes(new cResource { ID = "C01", Name = "水泥", Unit = "t", MartPrice = 400, RationPrice = 350 }, "");
            floor.AddTolRes(new cResource { ID = "C02", Name = "砂", Unit = "m3", MartPrice = 100, RationPrice = 80 }, "");
            var mix = new cResource { ID = "P01", Name = "砂浆", Unit = "m3" };
            mix.ReTasks = new System.Collections.Generic.List<cReTask>
            {
                new cReTask { ref_ID = "C01", Amount = 0.5, Intro = "C01" },
                new cReTask { ref_ID = "C02", Amount = 1.1, Intro = "C02" },
            };
            var calc = new CalculateResource { NowFloor = floor };
            Assert.True(calc.CalculatePHB(mix));
            // Each price is the amount of each component times its price. Market: 0.5 × 400 + 1.1
            // × 100 = 310. Ration: 0.5 × 350 + 1.1 × 80 = 263. Both are compared to three
            // decimals.
            Assert.Equal(310, mix.MartPrice, 3);
            Assert.Equal(263, mix.RationPrice, 3);
            Assert.Equal("C01:0.5,s;C02:1.1,s", mix.__ndd235c913ad50da834ff0bb6());
        }
    }
}
