/*
 * Data shapes for listing, creating and updating lounges and the access points attached to them.
 * LoungeDto is the read model and nests its access points, and both read models carry a display
 * name (ManagerName, LoungeName) next to the raw id. The create and update models carry only ids.
 * The update models mirror the create models, and UpdateAccessPointDto reuses the create fields by
 * inheritance.
 */
using System;
using System.Collections.Generic;

namespace AirportWifi.Application.DTOs.Lounges
{
    public class LoungeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Terminal { get; set; }
        public string? Location { get; set; }
        public int? Capacity { get; set; }
        public bool IsActive { get; set; }

        public string? ManagerUserId { get; set; }
        public string? ManagerName { get; set; }

        /// <summary>
        /// Initialised to an empty list, so a lounge with no access points serialises as an empty
        /// array rather than null.
        /// </summary>
        public List<AccessPointDto> AccessPoints { get; set; } = new();
    }

    public class AccessPointDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string? SsidBroadcast { get; set; }
        public string MacAddress { get; set; }
        public string IpAddress { get; set; }
        public string? Location { get; set; }
        /// <summary>
        /// Nullable here, unlike CreateAccessPointDto.LoungeId, so a listed access point may belong
        /// to no lounge.
        /// </summary>
        public int? LoungeId { get; set; }
        public string? LoungeName { get; set; }
        public bool IsOnline { get; set; }
        public DateTime? LastHeartbeatAt { get; set; }
    }

    public class CreateLoungeDto
    {
        public string Name { get; set; }
        public string Terminal { get; set; }
        public string? Location { get; set; }
        public int? Capacity { get; set; }
        public string? ManagerUserId { get; set; }
    }

    public class UpdateLoungeDto
    {
        public string Name { get; set; }
        public string Terminal { get; set; }
        public string? Location { get; set; }
        public int? Capacity { get; set; }
        /// <summary>
        /// Defaults to true, so an update payload that omits this field activates the lounge
        /// instead of setting it to false.
        /// </summary>
        public bool IsActive { get; set; } = true;
        public string? ManagerUserId { get; set; }
    }

    public class CreateAccessPointDto
    {
        public string Name { get; set; }
        public string? SsidBroadcast { get; set; }
        public string MacAddress { get; set; }
        public string IpAddress { get; set; }
        public string? Location { get; set; }
        /// <summary>
        /// Non-nullable, so an omitted value binds as 0 rather than null.
        /// </summary>
        public int LoungeId { get; set; }
    }

    /// <summary>
    /// Inherits every create field, so an update sends the full access point plus its online flag.
    /// </summary>
    public class UpdateAccessPointDto : CreateAccessPointDto
    {
        public bool IsOnline { get; set; }
    }
}
