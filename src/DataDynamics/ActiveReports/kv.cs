/*
 * Another delegate with the (object, EventArgs) signature, distinct from StyleEventHandler.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace DataDynamics.ActiveReports
{
    internal delegate void PageEventHandler(object sender, EventArgs e);
}
