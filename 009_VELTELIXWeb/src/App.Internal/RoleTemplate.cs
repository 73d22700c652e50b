namespace App.Internal
{
  using System.ComponentModel;
  using System.Web.UI;

  /// <summary>
  /// Holds a template that is used for a given role.
  /// </summary>
  public class RoleTemplate
  {
    private string m_RoleName ;
    private ITemplate m_Template ;
    internal RoleTemplateCollection owner ;

    /// <summary>
    /// Gets or sets the role this template is used for.
    /// </summary>
    public string RoleName
    {
      get{ return m_RoleName ; }
      set{ m_RoleName = value ; }
    }

    /// <summary>
    /// Gets or sets the template.
    /// </summary>
    [Browsable( false )]
    [PersistenceMode( PersistenceMode.InnerProperty )]
    public ITemplate Template
    {
      get{ return m_Template ; }
      set
      {
        m_Template = value ;
        if ( owner != null ) owner.NotifyOwner() ;
      }
    }
  }
}
