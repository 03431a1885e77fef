// Stand-in for the framework's application (not the product's code).
namespace DevExpress.ExpressApp
{
    public class XafApplication
    {
    }
}
