/*
 * A control built on LyncMainUICtrl that registers itself as LyncCLRConnector.LyncPlusOrgObj when
 * constructed. It keeps two string dictionaries for scripts: one behind get_UIScript and
 * set_UIScript, and one behind the UserData indexer, also exposed as UsersDataDictionary. Both
 * setters only add, so a key that already exists keeps its first value. OnMenuNotify and
 * OnMenuTagNotify are empty hooks for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using TangramCLR;

namespace LyncPlus{
public class LyncPlusOrgCtrl : LyncMainUICtrl
{
  private Dictionary<string,string> m_pLyncActionMenuObjDictionary;
  private Dictionary<string,string> m_pLyncWorkingDictionary;

  public LyncPlusOrgCtrl() {
    bool initialized = false;
    try {
      this.InitializeComponent();
      this.m_pLyncWorkingDictionary = new Dictionary<string,string>();
      // Stores this instance in the static slot, replacing any earlier one.
      LyncCLRConnector.LyncPlusOrgObj = this;
      m_pLyncActionMenuObjDictionary = new Dictionary<string, string>();
      this.HandleDestroyed+= new System.EventHandler(this.LyncPlusOrgCtrl_HandleDestroyed);
      initialized = true;
    }
    finally {
      if (!initialized)
        base.Dispose(true);
      }
    }

    
    #region Component Designer generated code
    private System.ComponentModel.Container components = null;

    protected override void Dispose(bool disposing)
    {
        try {
            if (disposing && components != null)
            {
                components.Dispose();
            }
        }finally{
            base.Dispose (disposing);
        }
    }

    public virtual void OnMenuNotify()
    {
    }

    public virtual void OnMenuTagNotify(string strTag)
    {

    }

    public string get_UIScript(string strKey)
    {
        string rtVal="";
        if(!m_pLyncActionMenuObjDictionary.TryGetValue(strKey, out rtVal))
            return "";
        return rtVal;
    }

    /// <summary>
    /// Example: set_UIScript("a","1") then set_UIScript("a","2") leaves "1". A null key throws
    /// ArgumentNullException.
    /// </summary>
    public void set_UIScript(string strKey, string strVal)
    {
        string rtVal="";
        if(!m_pLyncActionMenuObjDictionary.TryGetValue(strKey, out rtVal))
        {
             m_pLyncActionMenuObjDictionary[strKey] = strVal;
        }
    }

    /// <summary>
    /// IndexerName makes the indexer appear to other languages and late-bound callers as a property
    /// named UserData instead of Item.
    /// </summary>
    [IndexerName("UserData")]
    public string this[string strKey]
    {
        get {
            string rtVal="";
            if(!m_pLyncWorkingDictionary.TryGetValue(strKey, out rtVal))
                return "";
            return rtVal;
        }
        set {
            string setVal;
            if (!m_pLyncWorkingDictionary.TryGetValue(strKey, out setVal))
            {
                m_pLyncWorkingDictionary[strKey] = value;
            }
        }
    }

    /// <summary>
    /// Returns the live dictionary itself, so changes made through it, such as overwriting a key,
    /// also show in the indexer.
    /// </summary>
    public Dictionary<string,string> UsersDataDictionary
    {
        get {
            return m_pLyncWorkingDictionary;
        }
    }


    // required method
    private void InitializeComponent(){
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }

     private void LyncPlusOrgCtrl_HandleDestroyed(object sender, EventArgs e)
     {
         IDisposable disirWorking = m_pLyncWorkingDictionary as IDisposable;
         if(disirWorking != null)
             disirWorking.Dispose();
         IDisposable disirMenu = m_pLyncActionMenuObjDictionary as IDisposable;
         if(disirMenu != null)
             disirMenu.Dispose();
     }

    #endregion
   }
}
