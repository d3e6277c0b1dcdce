/*
 * Thirteen named List<T> subclasses with no members of their own, in dorreVex.BO rather than
 * dorreVex.BO.Collection. Some names differ from their element type: VillageCollection holds
 * Villages, HSMaterDataCollection holds HSMasterData, EventUserCollection holds RelEventUser, and
 * MobileCodeCollection holds MobilCode.
 */
using System.Collections.Generic;

namespace dorreVex.BO
{
    public class CityCollection : List<City> { }
    public class CountryCollection : List<Country> { }
    public class StateCollection : List<State> { }
    public class VillageCollection : List<Villages> { }
    public class HSMaterDataCollection : List<HSMasterData> { }
    public class EventCollection : List<Event> { }
    public class EventUserCollection : List<RelEventUser> { }
    public class UserProfileCollection : List<UserProfile> { }
    public class UserRegistrationCollection : List<UserRegistration> { }
    public class MobileCodeCollection : List<MobilCode> { }
    public class UserHealthReportCollection : List<UserHealthReport> { }
    public class PathologistSignatureCollection : List<PathologistSignature> { }
    public class RelUserEventCollection : List<RelUserEvent> { }
}
