/*
 * Integration tests for the geography readers. Each test writes rows with raw SQL through the Db
 * helper, calls one reader, and checks that the reader returns only the rows under the chosen
 * parent, with their columns mapped onto the object's fields. Rows under a different parent are
 * added on purpose, so a reader that ignored its filter would fail.
 */
using System.Linq;
using Xunit;

namespace dorreVex.DB.Tests
{
    public class GeographyTests
    {
        [Fact]
        public void CountriesAreListed()
        {
            // Single throws if more than one country has this name, so the test relies on
            // Db.Unique giving a name that no other row has.
            string name = Db.Unique("Country");
            long id = Db.Insert("INSERT INTO Country (Name) VALUES (@p0)", name);

            var country = CountryDB.GetAllCountry().Single(c => c.name == name);
            Assert.Equal(id, country.pkey);
        }

        [Fact]
        public void StatesOfOneCountryOnly()
        {
            long india = Db.Insert("INSERT INTO Country (Name) VALUES (@p0)", Db.Unique("C"));
            long other = Db.Insert("INSERT INTO Country (Name) VALUES (@p0)", Db.Unique("C"));
            long goa = Db.Insert("INSERT INTO State (Name, CountryId) VALUES ('Goa', @p0)", india);
            Db.Insert("INSERT INTO State (Name, CountryId) VALUES ('Kerala', @p0)", india);
            Db.Insert("INSERT INTO State (Name, CountryId) VALUES ('Bavaria', @p0)", other);

            // The cast narrows the generated id to int, which holds only while ids stay within int
            // range.
            var states = StateDB.GetAllStateByCountryId((int)india);

            // Bavaria belongs to the other country, so only these two names may come back, in the
            // order shown.
            Assert.Equal(new[] { "Goa", "Kerala" }, states.Select(s => s.Name));
            Assert.Equal(goa, states[0].pkey);
            Assert.All(states, s => Assert.Equal(india, s.fkCountry));
        }

        [Fact]
        public void DistrictsOfOneStateOnly()
        {
            long state = Db.Insert("INSERT INTO State (Name, CountryId) VALUES (@p0, 1)", Db.Unique("S"));
            long north = Db.Insert("INSERT INTO District (fKey, district, districtCode) VALUES (@p0, 'North', 'N1')", state);
            // Adding 1000000 gives a parent key that differs from the new state's key, so this
            // district must be filtered out and Single sees only North.
            Db.Insert("INSERT INTO District (fKey, district, districtCode) VALUES (@p0, 'Other', 'O1')", state + 1000000);

            var district = DistrictDB.GetAllDistrictByState(state).Single();

            Assert.Equal(north, district.pkey);
            Assert.Equal(state, district.fkState);
            Assert.Equal("North", district.district);
            Assert.Equal("N1", district.districtCode);
        }

        [Fact]
        public void CitiesOfOneStateOnly()
        {
            long state = Db.Insert("INSERT INTO State (Name, CountryId) VALUES (@p0, 1)", Db.Unique("S"));
            long panaji = Db.Insert("INSERT INTO City (Name, fkState) VALUES ('Panaji', @p0)", state);
            Db.Insert("INSERT INTO City (Name, fkState) VALUES ('Margao', @p0)", state);
            Db.Insert("INSERT INTO City (Name, fkState) VALUES ('Munich', @p0)", state + 1000000);

            var cities = CityDB.GetAllCityByStateId(state);

            // Margao was inserted after Panaji yet is expected first, so the reader is expected to
            // sort by name; that is why Panaji sits at index 1.
            Assert.Equal(new[] { "Margao", "Panaji" }, cities.Select(c => c.Name));
            Assert.Equal(panaji, cities[1].pkey);
            Assert.All(cities, c => Assert.Equal(state, c.fkState));
        }

        [Fact]
        public void VillagesOfOneDistrictOnly()
        {
            // The district gets parent key 1 and a unique name, and its generated id then becomes
            // the village's parent key.
            long district = Db.Insert("INSERT INTO District (fKey, district) VALUES (1, @p0)", Db.Unique("D"));
            long village = Db.Insert("INSERT INTO Villages (fKey, village) VALUES (@p0, 'Aldona')", district);
            Db.Insert("INSERT INTO Villages (fKey, village) VALUES (@p0, 'Elsewhere')", district + 1000000);

            var found = VillageDB.GetAllVillageByDistrict((int)district).Single();

            Assert.Equal(village, found.pkey);
            Assert.Equal(district, found.fkDistrict);
            Assert.Equal("Aldona", found.village);
        }

        [Fact]
        public void HealthSampleMasterData()
        {
            string sample = Db.Unique("HB");
            long id = Db.Insert("INSERT INTO HealthSampleMasterData (HealthSample, HSFullName, LowLimit, HighLimit, unit) VALUES (@p0, 'Haemoglobin', '12', '17.5', 'g/dL')", sample);

            var row = HSMaterDataDB.GetAllHealthMasterData().Single(h => h.HealthSample == sample);

            // The reader exposes the key as a string, so the generated id is compared in its text
            // form; the limits also come back as the strings that were stored.
            Assert.Equal(id.ToString(), row.pkey);
            Assert.Equal("Haemoglobin", row.HSFullName);
            Assert.Equal("12", row.LowLimit);
            Assert.Equal("17.5", row.HighLimit);
            Assert.Equal("g/dL", row.unit);
        }
    }
}
