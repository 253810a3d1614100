/*
 * Declares a vehicle type that adds no members of its own to Vehicle.
 */
using LanvoRix;

class CIGSantaCar : Vehicle
{
}
