/*
 * An AutoMapper profile whose body declares no type mappings.
 */
using AirportWifi.Application.DTOs;
using AirportWifi.Domain.Entities;

namespace AirportWifi.Application.Mappings;

public class MappingProfile : AutoMapper.Profile
{
}
