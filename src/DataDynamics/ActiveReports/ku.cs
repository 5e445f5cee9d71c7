/*
 * Event delegate with the plain (object, EventArgs) signature, as a type distinct from
 * EventHandler.
 */
using System;
using System.Drawing.Design;
using DataDynamics.ActiveReports.Document;
using System.Xml.Serialization;
using System.Security.Cryptography;
using DataDynamics.ActiveReports.Parsing;

namespace DataDynamics.ActiveReports
{
	internal delegate void StyleEventHandler(object sender, EventArgs e);
}
