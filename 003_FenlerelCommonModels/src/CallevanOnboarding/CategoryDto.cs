/*
 * Holds a heading, introduction and feature list; Features starts null.
 */
using System.Collections.Generic;

namespace Fenlerel.Common.Models.CallevanOnboarding
{
    public class CategoryDto
    {
        public string Heading { get; set; }
        public string Introduction { get; set; }
        public List<string> Features { get; set; }
    }
}
