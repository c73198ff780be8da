using cJkBasicObject;
using Xunit;

namespace evroLio.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void PricesAreOneValueUnderTheirNames()
        {
            var r = new cResource();
            r.ᜊ(12.5);
            r.ᜏ(10);
            Assert.Equal(12.5, r.MartPrice);
            Assert.Equal(12.5, r.mYsj);
            Assert.Equal(12.5, r.ResRate);
            Assert.Equal(12.5, r.ᜩ());
            Assert.Equal(12.5, r.ResSTRate);
            Assert.Equal(10, r.RationPrice);
            Assert.Equal(10, r.ResWTRate);
            Assert.Equal(10, r.mQmfy);
            Assert.Equal(10, r.__nf49f21b85715087a7275ff65());
        }

        [Fact]
        public void RowKeepsItsResourceIdAndAmountUnderTheirNames()
        {
            var r = new cResource { ID = "C01", Name = "水泥", Unit = "t" };
            var rt = new cReTask { AppResource = r, 创建时间 = 2, Modulus = 1.1 };
            Assert.Equal("C01", rt.RscID);
            Assert.Equal("C01", rt.ᜂ());
            Assert.Equal(2, rt.OrgConLoss);
            Assert.Equal(2.2, rt.GetUnitPrice(), 6);
            rt.NowStoreID = "C02";
            Assert.Null(rt.mResource);
            Assert.Equal("C02", rt.ReResU);
        }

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
            Assert.Equal(310, mix.MartPrice, 3);
            Assert.Equal(263, mix.RationPrice, 3);
            Assert.Equal("C01:0.5,s;C02:1.1,s", mix.__ndd235c913ad50da834ff0bb6());
        }
    }
}
