/*
 * Keeps the list of send-to plugins and remembers which one is the default.
 */
using System.Collections.Generic;

namespace Connectivity.Explorer.Document
{
  public class PackAndGoSendToService : IPackAndGoSendToService
  {
    private List<IPackAndGoSendToPlugin> m_allPlugin = new List<IPackAndGoSendToPlugin>();
    private IPackAndGoSendToPlugin m_defaultPlugin;

    public void AddPlugin(IPackAndGoSendToPlugin plugin)
    {
      AddPlugin(plugin, false);
    }

    /// <summary>
    /// If another plugin is added as default, it replaces the earlier default. The earlier one
    /// stays in the list.
    /// </summary>
    public void AddPlugin(IPackAndGoSendToPlugin plugin, bool isDefaultPlugin)
    {
      m_allPlugin.Add(plugin);

      if (isDefaultPlugin)
      {
        m_defaultPlugin = plugin;
      }
    }

    /// <summary>
    /// Plugins added in bulk never become the default.
    /// </summary>
    public void AddPlugins(IEnumerable<IPackAndGoSendToPlugin> plugins)
    {
      m_allPlugin.AddRange(plugins);
    }

    /// <summary>
    /// Returns the live list, so changes made by callers affect this service.
    /// </summary>
    public List<IPackAndGoSendToPlugin> AllPlugin
    {
      get { return m_allPlugin; }
    }

    public IPackAndGoSendToPlugin DefaultPlugin
    {
      get
      {
        return m_defaultPlugin;
      }
      set
      {
        m_defaultPlugin = value;
      }
    }
  }
}
