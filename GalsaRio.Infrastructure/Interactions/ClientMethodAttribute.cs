/*
 * Marker attribute with no members, applicable to any target.
 */
using System;

namespace GalsaRio.Infrastructure.Interactions
{
    public class ClientMethodAttribute : Attribute
    {
    }
}
