/// <summary>
/// Empty subclass of StringMasterManager; it adds and overrides no members.
/// </summary>
public class SMM : StringMasterManager 
{
}
