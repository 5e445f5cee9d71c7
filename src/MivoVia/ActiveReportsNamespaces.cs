// CssConverter (CssBottomProperty.cs) names these namespaces in its usings; it takes no type from them.
namespace ActiveReports.Design
{
}

namespace ActiveReports.Interfaces
{
}

namespace ActiveReports.RenderingEngine.Shapes
{
}
