/*
 * A person, optionally linked to an ASP.NET Identity user through userId, with four role flags and
 * the pharmacies reached through EPersonFarmacias. uid defaults to the text of a new Guid, which
 * is 36 characters long and so fills its StringLength(36) limit exactly.
 */
using Microsoft.AspNetCore.Identity;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SistemaDeFarmaciasAPI.Entities
{
    public class Person
    {
        public Person() { }
        /// <summary>
        /// Copies name, lastName, userId, email and rut. uid and createdAt keep their initializer
        /// values, and every flag stays false.
        /// </summary>
        public Person(string name, string lastName, string userId, string email, string rut, string phoneNumber, int source, string suggestedPerson)
        {
            this.name = name;
            this.lastName = lastName;
            this.userId = userId;
            this.email = email;
            this.rut = rut;
        }

        public int Id { get; set; }
        [Required]
        [StringLength(36)]
        public string uid { get; set; } = Guid.NewGuid().ToString();
        [Required]
        [StringLength(50)]
        public string name { get; set; }
        [Required]
        [StringLength(50)]
        public string lastName { get; set; }
        [Required]
        [StringLength(9)]
        public string rut { get; set; }
        [Required]
        [EmailAddress(ErrorMessage = "Email no valid")]
        [StringLength(256)]
        public string email { get; set; }
        public string? userId { get; set; }
        public IdentityUser User { get; set; }
        public List<EPersonFarmacias>? EPersonFarmacias { get; set; }

        public bool isSuperAdmin { get; set; }
        public bool isAdminLocal { get; set; }
        public bool isUsuarioNormal { get; set; }

        public bool isRepresentantelegal { get; set; }
        public DateTime? createdAt { get; set; } = DateTime.Now;
    }
}
