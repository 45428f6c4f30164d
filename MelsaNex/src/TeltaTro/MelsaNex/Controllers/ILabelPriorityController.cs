/*
 * Contract for a controller whose InvokeView runs its view and reports a bool result.
 */
namespace TeltaTro.MelsaNex.Controllers
{
    public interface ILabelPriorityController
    {
        bool InvokeView();
    }
}
