internal partial class Module
{
}
