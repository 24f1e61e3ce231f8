/*
 * Names a tag; both constructors create a fresh TagEntityID, and the second also sets Name in the
 * same step.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace Fenlerel.Common.DomainClasses
{
    public class Tag: BaseClass
    {
        public Tag() {
            TagEntityID = Guid.NewGuid();
        }

        public Tag(string name) {
            TagEntityID = Guid.NewGuid();
            Name = name;
        }
        public Guid TagEntityID { get; set; }
        public string Name { get; set; }
    }
}
