namespace MW3
{
    // PENDING: skeleton, owner fills in
    public class AppSettings { public string Font, Mode, EnableHWMode, EnableWizards, EnableAdvancedEditor, ErrorLog; }
}
