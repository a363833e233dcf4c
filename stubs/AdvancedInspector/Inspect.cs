// Stand-in for the AdvancedInspector editor extension: [Inspect] marks a method as an inspector
// button in the Unity editor; here it has no effect.
namespace AdvancedInspector
{
    public class InspectAttribute : System.Attribute
    {
    }
}
