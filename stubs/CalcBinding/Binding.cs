// Stand-in for CalcBinding.Binding (the package is not served). The program only keeps a reference to
// the type; no XAML uses calculated paths, so a plain path binding, handed on to WPF's Binding, does the job.
namespace CalcBinding
{
    public class Binding : System.Windows.Data.Binding
    {
    }
}
