/*
 * Describes which properties of a COM object matched and how to read and rewrite them. Three
 * ITargetInfo implementations cover properties reached through a PropertyDescriptor, comment text
 * reached through Comment.Text, and workbook links changed through ChangeLink. TargetProps groups
 * these entries for one COM object, and TargetPropsList groups several TargetProps and counts all
 * their entries. Each Set applies the rule's replacement and returns any exception instead of
 * throwing, so the caller can go on with other targets.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Excel = Microsoft.Office.Interop.Excel;

namespace RenreVex
{
  public class TargetPropInfo : ITargetInfo
  {
    private PropertyDescriptor m_prop;
    /// <summary>
    /// The matched text passed in at construction; Get reads the current value instead.
    /// </summary>
    private string m_target;

    public TargetPropInfo(PropertyDescriptor prop, string target)
    {
      m_prop = prop;
      m_target = target;
    }

    public string Name
    {
      get { return m_prop.Name; }
    }

    public string Target
    {
      get { return m_target; }
    }

    public string Get(object o)
    {
      object v = m_prop.GetValue(o);
      // No conversion is done here, so a property holding a non-string value makes the cast throw.
      return (string)v;
    }

    public Exception Set(object o, Rule rule)
    {
      Exception set_exception = null;
      try
      {
        object v = m_prop.GetValue(o);        
        string org_str = v as string;
        if (org_str == null)
          org_str = (string)m_prop.Converter.ConvertTo(null, System.Threading.Thread.CurrentThread.CurrentCulture, v, typeof(string));
        // The replaced string is written back as a string where the property can hold one, and
        // otherwise converted back to the property's type with the same culture.
        object new_val = rule.Replace(org_str);
        if (!m_prop.PropertyType.IsAssignableFrom(typeof(string)))
          new_val = m_prop.Converter.ConvertFrom(null, System.Threading.Thread.CurrentThread.CurrentCulture, new_val);
        m_prop.SetValue(o, new_val);
      }
      catch (Exception ex)
      {
        set_exception = ex;
      }
      // Null means the value was written.
      return set_exception;
    }

  }

  public class CommentTextMethodInfo : ITargetInfo
  {
    private string m_target;

    public CommentTextMethodInfo(string target)
    {
      m_target = target;
    }

    public string Name
    {
      // Fixed name, since comment text is reached through a method, not a property.
      get { return "Text"; }
    }

    public string Target
    {
      get { return m_target; }
    }

    public string Get(object o)
    {
      Excel.Comment comment = o as Excel.Comment;
      if (comment == null)
        return string.Empty;
      // With all arguments missing, Text returns the whole comment.
      return comment.Text(System.Type.Missing, System.Type.Missing, System.Type.Missing);
    }

    public Exception Set(object o, Rule rule)
    {
      Exception set_exception = null;
      try
      {
        Excel.Comment comment = o as Excel.Comment;
        string org_str = comment.Text(System.Type.Missing, System.Type.Missing, System.Type.Missing);        
        string new_str = rule.Replace(org_str);
        // Passing the new string as the first argument writes it back into the comment.
        comment.Text(new_str, System.Type.Missing, System.Type.Missing);
      }
      catch (Exception ex)
      {
        set_exception = ex;
      }
      return set_exception;
    }
  }

  public class XlLinkMethodsInfo : ITargetInfo
  {
    private string m_link;
    Excel.XlLink m_link_type;

    public XlLinkMethodsInfo(string link, Excel.XlLink link_type)
    {
      m_link = link;
      m_link_type = link_type;
    }

    public string Name
    {
      // Label depends only on the link type given to the constructor.
      get { return m_link_type == Excel.XlLink.xlOLELinks ? "OLE link" : "Excel link"; }
    }

    public string Target
    {
      get { return m_link; }
    }

    public string Get(object o)
    {
      // The object is not consulted; the stored link string is the current value.
      return m_link;
    }

    public Exception Set(object o, Rule rule)
    {
      Exception set_exception = null;
      try
      {
        Excel._Workbook workbook = o as Excel._Workbook;
        string new_str = rule.Replace(m_link);
        // The object must be the workbook owning the link; the old name identifies which link
        // ChangeLink replaces.
        workbook.ChangeLink(m_link, new_str, XlLinkToXlLinkType(m_link_type));
      }
      catch (Exception ex)
      {
        set_exception = ex;
      }
      return set_exception;
    }

    private static Excel.XlLinkType XlLinkToXlLinkType(Excel.XlLink link_type)
    {
      // Any XlLink other than xlOLELinks is treated as an Excel link.
      return link_type == Excel.XlLink.xlOLELinks ? Excel.XlLinkType.xlLinkTypeOLELinks : Excel.XlLinkType.xlLinkTypeExcelLinks;
    }
  }

  public class TargetProps : System.Collections.IEnumerable
  {
    private object m_obj;
    private List<ITargetInfo> m_target_props = new List<ITargetInfo>();

    /// <summary>
    /// Starts with no entries; they are added later through Add.
    /// </summary>
    public TargetProps(object o)
    {
      m_obj = o;
    }

    public TargetProps(Excel.Comment comment, string text)
    {
      m_obj = comment;
      m_target_props.Add(new CommentTextMethodInfo(text));
    }

    public TargetProps(Excel._Workbook book, string link, Excel.XlLink link_type)
    {
      m_obj = book;
      m_target_props.Add(new XlLinkMethodsInfo(link, link_type));
    }
    
    public TargetProps(object o, PropertyDescriptor prop, string target)
    {
      m_obj = o;
      Add(prop, target);
    }

    public List<ITargetInfo> List
    {
      get { return m_target_props; }
    }

    public void Add(PropertyDescriptor prop, string target)
    {
      m_target_props.Add(new TargetPropInfo(prop, target));
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
      return m_target_props.GetEnumerator();
    }

    public int Count
    {
      get { return m_target_props.Count; }
    }

    public object ComObj
    {
      get { return m_obj; }
    }
  }

  public class TargetPropsList : System.Collections.IEnumerable
  {
    List<TargetProps> m_target_props_list = new List<TargetProps>();

    public TargetPropsList(TargetProps target_props)
    {
      m_target_props_list.Add(target_props);
    }

    #region IEnumerable Members

    public System.Collections.IEnumerator GetEnumerator()
    {
      return m_target_props_list.GetEnumerator();
    }

    #endregion

    /// <summary>
    /// Counts entries across all groups: one TargetProps with two properties plus one with a single
    /// link gives 3.
    /// </summary>
    public int Count
    {
      get
      {
        int count = 0;
        foreach (TargetProps tp in m_target_props_list)
          count += tp.Count;
        return count;
      }
    }

    public List<TargetProps> List
    {
      get { return m_target_props_list; }
    }

    public void Add(object o, PropertyDescriptor prop, string target)
    {
      m_target_props_list.Add(new TargetProps(o, prop, target));
    }

    public void AddRange(TargetProps add_props)
    {
      m_target_props_list.Add(add_props);
    }

    /// <summary>
    /// Reads the descriptors of an interop type through TypeDescriptor; the static constructors in
    /// FoundBase.cs cache the result per type.
    /// </summary>
    public static PropertyDescriptorCollection GetProperties(Type t)
    {
      PropertyDescriptorCollection prop_descriptors = TypeDescriptor.GetProperties(t);
      prop_descriptors.Sort();
      return prop_descriptors;
    }
  }
}
