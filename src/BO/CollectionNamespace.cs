/*
 * Nine named List<T> subclasses with no members of their own; LabRateCollection holds
 * LabRevenueType objects, not Rate objects, which RateCollection holds.
 */
using System.Collections.Generic;

namespace dorreVex.BO.Collection
{
    public class DeviceCollection : List<Device> { }
    public class DistrictCollection : List<District> { }
    public class LabCollection : List<Lab> { }
    public class LabRateCollection : List<LabRevenueType> { }
    public class PaymentCollection : List<Payment> { }
    public class RateCollection : List<Rate> { }
    public class ReadEmailCollection : List<ReadEmail> { }
    public class RelDeviceLabCollection : List<RelDeviceLab> { }
    public class RelUserLabCollection : List<RelUserLab> { }
}
