/*
 * Turns the tagged text the address-book server returns into WinForms tree nodes. InitLoadTwoNode
 * builds the first levels: top-level departments come before the first "|", and numbered sections
 * <1>, <2>… after it hold each department's contacts, sub-departments and groups. AddToTreeNode
 * fills the node set in AddToTheNode with one department's children. BDTreeNodeByPId hands contact
 * nodes to BookCtr instead of attaching them. Fields are read by finding opening and closing tags
 * and cutting the string past each finished block. BookCtr must be set before these calls, and
 * AddToTreeNode also needs AddToTheNode.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace BusinessBook
{
    #region 数据库操作类
    /// <summary>
    /// Exposes the class and its public members to COM clients; calls from .NET code are
    /// unaffected.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class DBHelper
    {
        /// <summary>
        /// Parent node that AddToTreeNode adds children to. If it is still null when the result
        /// holds any &lt;Con&gt;, &lt;Org&gt; or &lt;Group&gt; block, the first Nodes access throws
        /// and the error message is shown.
        /// </summary>
        private System.Windows.Forms.TreeNode addToTheNode;
        private System.Windows.Forms.TreeNode rightNode;

        /// <summary>
        /// Owning tree control that all three loading methods may call into, so it must be assigned
        /// through BookCtr before any of them runs.
        /// </summary>
        BusinessBook.BookCtrTree bookCtr;
        /// <summary>
        /// 点前节点
        /// </summary>
        public System.Windows.Forms.TreeNode AddToTheNode
        {
            get
            {
                return addToTheNode;
            }
            set
            {
                this.addToTheNode = value;
            }
        }

        /// <summary>
        /// Per-instance set of working lists. Only lstMoreOrg is exposed, and lstMoreOrgNode
        /// returns that same List object, so any change a caller makes is seen by every other
        /// reader of this instance.
        /// </summary>
        ClassBag.ListTreeNodes lstTreeNodeClass = new ClassBag.ListTreeNodes();
        /// <summary>
        /// 子部门列表
        /// </summary>
        public List<TreeNode> lstMoreOrgNode
        {
            get { return lstTreeNodeClass.lstMoreOrg; }
        }

        /// <summary>
        /// 右边显示的treview
        /// </summary>
        public System.Windows.Forms.TreeNode RightNode
        {
            get
            {
                return rightNode;
            }
            set
            {
                this.rightNode = value;
            }
        }

        /// <summary>
        /// 获取到通讯录底层调用的通讯录引擎
        /// </summary>
        public BookCtrTree BookCtr
        {
            get
            {
                return bookCtr;
            }
            set
            {
                bookCtr = value;
            }
        }

        /// <summary>
        /// 第一次加载树的数据
        /// </summary>
        /// <param name="InitTreeNode"></param>
        /// <param name="strData"></param>
        public void InitLoadTwoNode(System.Windows.Forms.TreeNodeCollection InitTreeNode, string strData)
        {
            // A missing tag makes IndexOf return -1, which gives Substring a bad start or a
            // negative length and throws. The catch then shows one message, and nodes added before
            // that point stay in the tree.
            try
            {
                // Top-level departments in parse order; the department at index countnode owns the
                // section opened by marker <countnode+1>.
                List<ClassBag.OrganizationDM> lstStaffInfo = new List<BusinessBook.ClassBag.OrganizationDM>();

                // An empty string skips both stages and leaves the status label as it was. A null
                // string passes this test, hides the label, then throws at the first IndexOf and
                // is reported by the catch.
                if (strData != "")
                {
                    // Hidden before parsing starts, so it stays hidden even if parsing then fails.
                    BookCtr.LblTreMsg.Visible = false;
                    //得到返回的数据
                    for (int i = 0; strData.IndexOf("<Org>") > -1 && strData.IndexOf("<Org>") < strData.IndexOf("|"); i++)
                    {
                        //显示部门
                        ClassBag.OrganizationDM orgInfo = new BusinessBook.ClassBag.OrganizationDM();
                        // The loop runs only while the next <Org> lies before the first "|", so
                        // departments inside the numbered sections are never taken as top level.
                        // With no "|" at all, IndexOf gives -1 and nothing is parsed.
                        orgInfo.OrgId = strData.Substring(strData.IndexOf("<OrgId>") + "<OrgId>".Length, strData.IndexOf("</OrgId>") - strData.IndexOf("<OrgId>") - "<OrgId>".Length);
                        // Each field comes from the first matching tag pair anywhere in the
                        // remaining string, not only inside the current block, so every block
                        // needs all four tags. For "<Org><OrgId>D1</OrgId>…", "<OrgId>" is at 5,
                        // so the value starts at 5+7=12 with length 14-5-7=2, giving "D1".
                        orgInfo.OrgParentId = strData.Substring(strData.IndexOf("<OrgParentId>") + "<OrgParentId>".Length,
                            strData.IndexOf("</OrgParentId>") - strData.IndexOf("<OrgParentId>") - "<OrgParentId>".Length);
                        orgInfo.OrgName = strData.Substring(strData.IndexOf("<OrgName>") + "<OrgName>".Length,
                            strData.IndexOf("</OrgName>") - strData.IndexOf("<OrgName>") - "<OrgName>".Length);

                        // OrgInfo is kept as an opaque string and only copied into the node Tag.
                        string strOrgInfo = strData.Substring(strData.IndexOf("<OrgInfo>") + "<OrgInfo>".Length, strData.IndexOf("</OrgInfo>") - strData.IndexOf("<OrgInfo>") - "<OrgInfo>".Length);

                        // The node is added with OrgId as key, OrgName as text and image 0, then
                        // looked up again by key. That lookup returns the first node with the key,
                        // so a repeated OrgId updates the earlier node. An empty OrgId makes the
                        // lookup return null and throws.
                        InitTreeNode.Add(orgInfo.OrgId, orgInfo.OrgName, 0);
                        InitTreeNode[orgInfo.OrgId].SelectedImageIndex = 0;
                        // An empty OrgInfo is replaced by the word temp, so the Tag always has a
                        // non-empty middle part.
                        if ((strOrgInfo ?? "") != "")
                        {
                            // Department Tag layout: id, OrgInfo and the ShowTitle element joined
                            // by "|". For id D1 and info X this is
                            // "D1|X|<ShowTitle>hide</ShowTitle>".
                            InitTreeNode[orgInfo.OrgId].Tag = orgInfo.OrgId + "|" + strOrgInfo + "|<ShowTitle>hide</ShowTitle>";
                        }
                        else
                        {
                            InitTreeNode[orgInfo.OrgId].Tag = orgInfo.OrgId + "|" + "temp" + "|<ShowTitle>hide</ShowTitle>";
                        }

                        // Drops everything up to and including this block's </Org>, so the next
                        // pass finds the next department. After the last top-level block, strData
                        // begins with whatever followed it, which the section stage reads.
                        strData = strData.Substring(strData.IndexOf("</Org>") + "</Org>".Length);
                        // Contains compares references, and orgInfo is a new object on each pass,
                        // so every parsed department is appended, even one with a repeated OrgId.
                        // List index i therefore matches the (i+1)th department parsed.
                        if (!lstStaffInfo.Contains(orgInfo))
                        {
                            lstStaffInfo.Add(orgInfo);
                        }

                    }
                }

                // Needs at least one top-level department and a "|" still in the remainder;
                // otherwise nothing below the top level is built.
                if (lstStaffInfo.Count > 0)
                {
                    if (strData.IndexOf("|") > -1)
                    {

                        // With top-level departments A and B and a remainder "|<1>…<2>…", A
                        // receives everything between <1> and <2>, and B receives everything after
                        // <2>.
                        for (int countnode = 0; countnode < lstStaffInfo.Count; countnode++)
                        {
                            // A department whose marker is missing gets no child nodes here.
                            if (strData.Contains("<" + (countnode + 1) + ">"))
                            {
                                //处理联系人或者组织信息
                                if (strData.Contains("<" + (countnode + 2) + ">"))
                                {
                                    // For "<1>AB<2>", the start is 0+3=3 and the length is
                                    // 5-(0+3)=2, giving "AB".
                                    string strLastData = strData.Substring(strData.IndexOf("<" + (countnode + 1) + ">") + ("<" + (countnode + 1) + ">").Length, (strData.IndexOf("<" + (countnode + 2) + ">") - (strData.IndexOf("<" + (countnode + 1) + ">") + ("<" + (countnode + 1) + ">").Length)));
                                    // Contacts, sub-departments and groups are each read from
                                    // their own copy of the section. Each pass therefore starts at
                                    // the section's beginning, and cutting one copy does not hide
                                    // blocks from the other passes.
                                    string strSaveData = strLastData;
                                    for (int j = 0; strSaveData.IndexOf("<Con>") > -1; j++)
                                    {
                                        string strContactId = strSaveData.Substring(strSaveData.IndexOf("<ContactId>") + "<ContactId>".Length, strSaveData.IndexOf("</ContactId>") - strSaveData.IndexOf("<ContactId>") - "<ContactId>".Length);
                                        string strContactName = strSaveData.Substring(strSaveData.IndexOf("<ContactName>") + "<ContactName>".Length, strSaveData.IndexOf("</ContactName>") - strSaveData.IndexOf("<ContactName>") - "<ContactName>".Length);
                                        string strConInfo = strSaveData.Substring(strSaveData.IndexOf("<ConInfo>") + "<ConInfo>".Length, strSaveData.IndexOf("</ConInfo>") - strSaveData.IndexOf("<ConInfo>") - "<ConInfo>".Length);
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes.Add(strContactId, strContactName, 2);
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strContactId].SelectedImageIndex = 2;
                                        // A checked parent passes its check to each new child;
                                        // under an unchecked parent, children keep the default
                                        // unchecked state.
                                        if (InitTreeNode[lstStaffInfo[countnode].OrgId].Checked)
                                        {
                                            InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strContactId].Checked = true;
                                        }
                                        // Contact Tag layout is a fixed GUID text, a comma, then
                                        // ConInfo. Department Tags instead start with the id and
                                        // "|", and group Tags start with "Group|".
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strContactId].Tag = "3827329D-8575-4344-8597-421720351D5E,"
                                           + strConInfo;
                                        strSaveData = strSaveData.Substring(strSaveData.IndexOf("</Con>") + "</Con>".Length);
                                    }

                                    string strLastOrgData = strLastData;

                                    for (int j = 0; strLastOrgData.IndexOf("<Org>") > -1; j++)
                                    {
                                        string strdeptId = strLastOrgData.Substring(strLastOrgData.IndexOf("<OrgId>") + "<OrgId>".Length, strLastOrgData.IndexOf("</OrgId>") - strLastOrgData.IndexOf("<OrgId>") - "<OrgId>".Length);
                                        string strdeptName = strLastOrgData.Substring(strLastOrgData.IndexOf("<OrgName>") + "<OrgName>".Length, strLastOrgData.IndexOf("</OrgName>") - strLastOrgData.IndexOf("<OrgName>") - "<OrgName>".Length);
                                        string strOrgInfo = strLastOrgData.Substring(strLastOrgData.IndexOf("<OrgInfo>") + "<OrgInfo>".Length, strLastOrgData.IndexOf("</OrgInfo>") - strLastOrgData.IndexOf("<OrgInfo>") - "<OrgInfo>".Length);
                                        // Each sub-department gets one placeholder child keyed
                                        // "temp", so the tree draws an expand button for it even
                                        // though its own children are not in this data.
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes.Add(strdeptId, strdeptName, 0).Nodes.Add("temp", "Please wait,  Loading...");
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strdeptId].SelectedImageIndex = 0;
                                        if (InitTreeNode[lstStaffInfo[countnode].OrgId].Checked)
                                        {
                                            InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strdeptId].Checked = true;
                                        }

                                        if ((strOrgInfo ?? "") != "")
                                        {
                                            InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strdeptId].Tag = strdeptId + "|" + strOrgInfo + "|<ShowTitle>hide</ShowTitle>";
                                        }
                                        else
                                        {
                                            InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strdeptId].Tag = strdeptId + "|" + "temp" + "|<ShowTitle>hide</ShowTitle>";
                                        }

                                        strLastOrgData = strLastOrgData.Substring(strLastOrgData.IndexOf("</Org>") + "</Org>".Length);
                                    }

                                    #region
                                    string strthree = strLastData;
                                    for (int j = 0; strthree.IndexOf("<Group>") > -1; j++)
                                    {
                                        // The node key is the GroupGUID; GroupMail goes into the
                                        // Tag.
                                        string strGroupGUID = strthree.Substring(strthree.IndexOf("<GroupGUID>") + "<GroupGUID>".Length, strthree.IndexOf("</GroupGUID>") - strthree.IndexOf("<GroupGUID>") - "<GroupGUID>".Length);
                                        string strGroupName = strthree.Substring(strthree.IndexOf("<GroupName>") + "<GroupName>".Length, strthree.IndexOf("</GroupName>") - strthree.IndexOf("<GroupName>") - "<GroupName>".Length);
                                        string strParentGUID = strthree.Substring(strthree.IndexOf("<ParentGUID>") + "<ParentGUID>".Length, strthree.IndexOf("</ParentGUID>") - strthree.IndexOf("<ParentGUID>") - "<ParentGUID>".Length);
                                        string strGroupMail = strthree.Substring(strthree.IndexOf("<GroupMail>") + "<GroupMail>".Length, strthree.IndexOf("</GroupMail>") - strthree.IndexOf("<GroupMail>") - "<GroupMail>".Length);
                                        // Groups are added without an image index; only ImageIndex
                                        // is then set to 9. They are always left unchecked, even
                                        // under a checked department.
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes.Add(strGroupGUID, strGroupName);
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strGroupGUID].ImageIndex = 9;
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strGroupGUID].Checked = false;
                                        // Group Tag layout: "Group|", the GUID, "|", the mail and
                                        // "|<ShowTitle>hide</ShowTitle>", e.g.
                                        // "Group|G1|m|<ShowTitle>hide</ShowTitle>".
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strGroupGUID].Tag = "Group|" + strGroupGUID + "|" + strGroupMail + "|<ShowTitle>hide</ShowTitle>";
                                        strthree = strthree.Substring(strthree.IndexOf("</Group>") + "</Group>".Length);
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // Last section with no next marker: everything after <n>
                                    // belongs to this department. For "<2>XY", the start is 0+3=3,
                                    // giving "XY". The three passes below build nodes exactly as
                                    // those above do.
                                    string strLastData = strData.Substring(strData.IndexOf("<" + (countnode + 1) + ">") + ("<" + (countnode + 1) + ">").Length);
                                    string strSaveData = strLastData;
                                    for (int j = 0; strSaveData.IndexOf("<Con>") > -1; j++)
                                    {
                                        string strContactId = strSaveData.Substring(strSaveData.IndexOf("<ContactId>") + "<ContactId>".Length, strSaveData.IndexOf("</ContactId>") - strSaveData.IndexOf("<ContactId>") - "<ContactId>".Length);
                                        string strContactName = strSaveData.Substring(strSaveData.IndexOf("<ContactName>") + "<ContactName>".Length, strSaveData.IndexOf("</ContactName>") - strSaveData.IndexOf("<ContactName>") - "<ContactName>".Length);
                                        string strConInfo = strSaveData.Substring(strSaveData.IndexOf("<ConInfo>") + "<ConInfo>".Length, strSaveData.IndexOf("</ConInfo>") - strSaveData.IndexOf("<ConInfo>") - "<ConInfo>".Length);
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes.Add(strContactId, strContactName, 2);
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strContactId].SelectedImageIndex = 2;
                                        if (InitTreeNode[lstStaffInfo[countnode].OrgId].Checked)
                                        {
                                            InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strContactId].Checked = true;
                                        }
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strContactId].Tag = "3827329D-8575-4344-8597-421720351D5E,"
                                          + strConInfo;
                                        strSaveData = strSaveData.Substring(strSaveData.IndexOf("</Con>") + "</Con>".Length);
                                    }
                                    string strLastOrgData = strLastData;
                                    for (int j = 0; strLastOrgData.IndexOf("<Org>") > -1; j++)
                                    {
                                        string strdeptId = strLastOrgData.Substring(strLastOrgData.IndexOf("<OrgId>") + "<OrgId>".Length, strLastOrgData.IndexOf("</OrgId>") - strLastOrgData.IndexOf("<OrgId>") - "<OrgId>".Length);
                                        string strdeptName = strLastOrgData.Substring(strLastOrgData.IndexOf("<OrgName>") + "<OrgName>".Length, strLastOrgData.IndexOf("</OrgName>") - strLastOrgData.IndexOf("<OrgName>") - "<OrgName>".Length);
                                        string strOrgInfo = strLastOrgData.Substring(strLastOrgData.IndexOf("<OrgInfo>") + "<OrgInfo>".Length, strLastOrgData.IndexOf("</OrgInfo>") - strLastOrgData.IndexOf("<OrgInfo>") - "<OrgInfo>".Length);
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes.Add(strdeptId, strdeptName, 0).Nodes.Add("temp", "Please wait,  Loading...");
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strdeptId].SelectedImageIndex = 0;
                                        if (InitTreeNode[lstStaffInfo[countnode].OrgId].Checked)
                                        {
                                            InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strdeptId].Checked = true;
                                        }

                                        if ((strOrgInfo ?? "") != "")
                                        {
                                            InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strdeptId].Tag = strdeptId + "|" + strOrgInfo + "|<ShowTitle>hide</ShowTitle>";
                                        }
                                        else
                                        {
                                            InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strdeptId].Tag = strdeptId + "|" + "temp" + "|<ShowTitle>hide</ShowTitle>";
                                        }

                                        strLastOrgData = strLastOrgData.Substring(strLastOrgData.IndexOf("</Org>") + "</Org>".Length);
                                    }

                                    #region
                                    string strthree = strLastData;
                                    for (int j = 0; strthree.IndexOf("<Group>") > -1; j++)
                                    {
                                        string strGroupGUID = strthree.Substring(strthree.IndexOf("<GroupGUID>") + "<GroupGUID>".Length, strthree.IndexOf("</GroupGUID>") - strthree.IndexOf("<GroupGUID>") - "<GroupGUID>".Length);
                                        string strGroupName = strthree.Substring(strthree.IndexOf("<GroupName>") + "<GroupName>".Length, strthree.IndexOf("</GroupName>") - strthree.IndexOf("<GroupName>") - "<GroupName>".Length);
                                        string strParentGUID = strthree.Substring(strthree.IndexOf("<ParentGUID>") + "<ParentGUID>".Length, strthree.IndexOf("</ParentGUID>") - strthree.IndexOf("<ParentGUID>") - "<ParentGUID>".Length);
                                        string strGroupMail = strthree.Substring(strthree.IndexOf("<GroupMail>") + "<GroupMail>".Length, strthree.IndexOf("</GroupMail>") - strthree.IndexOf("<GroupMail>") - "<GroupMail>".Length);
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes.Add(strGroupGUID, strGroupName);
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strGroupGUID].ImageIndex = 9;
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strGroupGUID].Checked = false;
                                        InitTreeNode[lstStaffInfo[countnode].OrgId].Nodes[strGroupGUID].Tag = "Group|" + strGroupGUID + "|" + strGroupMail + "|<ShowTitle>hide</ShowTitle>";
                                        strthree = strthree.Substring(strthree.IndexOf("</Group>") + "</Group>".Length);
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the fixed message below reaches the user; the exception details stay in
                // err.
                string err = ex.ToString();
                MessageBox.Show("Corporate address book failed to initialize!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }

            // Runs after the try, so the root is shown whether parsing succeeded or failed.
            // Because it is outside the catch, a null BookCtr throws to the caller here.
            if(BookCtr.IsExpand)
            {
                BookCtr.ShowRootNode();
            }
        }

        /// <summary>
        /// 点击节点后，加载此节点下的所有数据
        /// </summary>
        /// <param name="strResult"></param>
        public void AddToTreeNode(string strResult)
        {
            // Children are appended to AddToTheNode in three passes: contacts, departments, then
            // groups. Nothing already under the node is removed. A failure part-way keeps the
            // nodes added so far and skips GetTreVisibleNodes.
            try
            {
                // Contacts are read from a copy so that strResult still starts at the beginning
                // for the department pass.
                string strSave = strResult;
                //显示当前部门下的联系人
                for (int i = 0; strSave.IndexOf("<Con>") > -1; i++)
                {
                    string strContactId = strSave.Substring(strSave.IndexOf("<ContactId>") + "<ContactId>".Length, strSave.IndexOf("</ContactId>") - strSave.IndexOf("<ContactId>") - "<ContactId>".Length);
                    string strContactName = strSave.Substring(strSave.IndexOf("<ContactName>") + "<ContactName>".Length, strSave.IndexOf("</ContactName>") - strSave.IndexOf("<ContactName>") - "<ContactName>".Length);
                    string strConInfo = strSave.Substring(strSave.IndexOf("<ConInfo>") + "<ConInfo>".Length, strSave.IndexOf("</ConInfo>") - strSave.IndexOf("<ConInfo>") - "<ConInfo>".Length);
                    // Added by key and text only; the icon is set below. The key lookups that
                    // follow return the first child with this key, so a contact id already under
                    // the node updates that older child.
                    this.addToTheNode.Nodes.Add(strContactId, strContactName);
                    if (this.addToTheNode.Checked)
                    {
                        addToTheNode.Nodes[strContactId].Checked = true;
                    }
                    #region 取联系人的状态，然后设置图标
                    // The entry in BookCtr.lstDBNew with the same Name supplies both image
                    // indices. With no match, an empty list or a null list, the contact gets image
                    // 2.
                    if (BookCtr.lstDBNew != null)
                    {
                        if (BookCtr.lstDBNew.Count > 0)
                        {
                            for (int iSubCount = 0; iSubCount < BookCtr.lstDBNew.Count; iSubCount++)
                            {
                                if (BookCtr.lstDBNew[iSubCount].Name == this.addToTheNode.Nodes[strContactId].Name)
                                {
                                    this.addToTheNode.Nodes[strContactId].ImageIndex = BookCtr.lstDBNew[iSubCount].ImageIndex;
                                    this.addToTheNode.Nodes[strContactId].SelectedImageIndex = BookCtr.lstDBNew[iSubCount].SelectedImageIndex;
                                    // Setting the index to Count stops the loop at the first
                                    // match. Entries before it have already set image 2, and the
                                    // match overrides that value.
                                    iSubCount = BookCtr.lstDBNew.Count;
                                }
                                else
                                {
                                    this.addToTheNode.Nodes[strContactId].ImageIndex = 2;
                                    this.addToTheNode.Nodes[strContactId].SelectedImageIndex = 2;
                                }
                            }
                        }
                        else
                        {
                            this.addToTheNode.Nodes[strContactId].ImageIndex = 2;
                            this.addToTheNode.Nodes[strContactId].SelectedImageIndex = 2;
                        }
                    }
                    else
                    {
                        this.addToTheNode.Nodes[strContactId].ImageIndex = 2;
                        this.addToTheNode.Nodes[strContactId].SelectedImageIndex = 2;
                    }
                    #endregion
                    this.addToTheNode.Nodes[strContactId].Tag = "3827329D-8575-4344-8597-421720351D5E,"
                        + strConInfo;
                    strSave = strSave.Substring(strSave.IndexOf("</Con>") + "</Con>".Length);
                }
                //取当前节点下的子节点
                for (int i = 0; strResult.IndexOf("<Org>") > -1; i++)
                {
                    // Unlike the contact pass, this pass cuts strResult itself.
                    string strdeptId = strResult.Substring(strResult.IndexOf("<OrgId>") + "<OrgId>".Length, strResult.IndexOf("</OrgId>") - strResult.IndexOf("<OrgId>") - "<OrgId>".Length);
                    string strdeptName = strResult.Substring(strResult.IndexOf("<OrgName>") + "<OrgName>".Length, strResult.IndexOf("</OrgName>") - strResult.IndexOf("<OrgName>") - "<OrgName>".Length);
                    string strOrgInfo = strResult.Substring(strResult.IndexOf("<OrgInfo>") + "<OrgInfo>".Length, strResult.IndexOf("</OrgInfo>") - strResult.IndexOf("<OrgInfo>") - "<OrgInfo>".Length);
                    // One "temp" placeholder child gives each department an expand button, as in
                    // InitLoadTwoNode, though with different text.
                    this.addToTheNode.Nodes.Add(strdeptId, strdeptName, 0).Nodes.Add("temp", "Loading please wait ...");
                    this.addToTheNode.Nodes[strdeptId].SelectedImageIndex = 0;
                    if (this.addToTheNode.Checked)
                    {
                        addToTheNode.Nodes[strdeptId].Checked = true;
                    }
                    this.addToTheNode.Nodes[strdeptId].ForeColor = this.addToTheNode.ForeColor;

                    // There is no temp fallback here, so an empty OrgInfo gives a Tag like
                    // "D1||<ShowTitle>hide</ShowTitle>".
                    this.addToTheNode.Nodes[strdeptId].Tag = strdeptId + "|" + strOrgInfo + "|<ShowTitle>hide</ShowTitle>";
                    strResult = strResult.Substring(strResult.IndexOf("</Org>") + "</Org>".Length);
                }


                //如果是群组，则加载群组节点
                #region
                for (int i = 0; strResult.IndexOf("<Group>") > -1; i++)
                {
                    // strResult now starts after the last </Org>, so only <Group> blocks after the
                    // final department are found. A string with no <Org> is searched from its
                    // start.
                    string strGroupGUID = strResult.Substring(strResult.IndexOf("<GroupGUID>") + "<GroupGUID>".Length, strResult.IndexOf("</GroupGUID>") - strResult.IndexOf("<GroupGUID>") - "<GroupGUID>".Length);
                    string strGroupName = strResult.Substring(strResult.IndexOf("<GroupName>") + "<GroupName>".Length, strResult.IndexOf("</GroupName>") - strResult.IndexOf("<GroupName>") - "<GroupName>".Length);
                    string strParentGUID = strResult.Substring(strResult.IndexOf("<ParentGUID>") + "<ParentGUID>".Length, strResult.IndexOf("</ParentGUID>") - strResult.IndexOf("<ParentGUID>") - "<ParentGUID>".Length);
                    string strGroupMail = strResult.Substring(strResult.IndexOf("<GroupMail>") + "<GroupMail>".Length, strResult.IndexOf("</GroupMail>") - strResult.IndexOf("<GroupMail>") - "<GroupMail>".Length);
                    // As in InitLoadTwoNode, groups get ImageIndex 9, are never checked and carry
                    // a "Group|" Tag.
                    this.addToTheNode.Nodes.Add(strGroupGUID, strGroupName);
                    this.addToTheNode.Nodes[strGroupGUID].ImageIndex = 9;
                    this.addToTheNode.Nodes[strGroupGUID].Checked = false;
                    this.addToTheNode.Nodes[strGroupGUID].Tag = "Group|" + strGroupGUID + "|" + strGroupMail + "|<ShowTitle>hide</ShowTitle>";
                    strResult = strResult.Substring(strResult.IndexOf("</Group>") + "</Group>".Length);
                }
                #endregion
                // Reached only when all three passes finish without an exception.
                BookCtr.GetTreVisibleNodes();
            }
            catch
            {
                MessageBox.Show("Corporate address book failed to initialize!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// 添加联系人到组中
        /// </summary>
        /// <param name="personsInfo">添加联系人集合</param>
        /// <returns>添加联系人数，目前始终为0</returns>
        public int AddPersonsToGroup(List<string> personsInfo)
        {
            int iCount = 0;
            try
            {
                // A null personsInfo throws on Count, so the catch shows its message and 0 is
                // still returned.
                for (int i = 0; i < personsInfo.Count; i++)
                {
                }
            }
            catch
            {
                MessageBox.Show("Add contacts to groups failed!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            return iCount;
        }

        /// <summary>
        /// Builds one detached contact node per &lt;Con&gt; block and passes each one to
        /// BookCtr.addItemNodes instead of attaching it here. Null or empty input does nothing.
        /// </summary>
        public void BDTreeNodeByPId(string strResult)
        {
            try
            {
                if ((strResult ?? "") != "")
                {
                    for (int i = 0; strResult.IndexOf("<Con>") > -1; i++)
                    {
                        string strConId = strResult.Substring(strResult.IndexOf("<ContactId>") + "<ContactId>".Length, strResult.IndexOf("</ContactId>") - strResult.IndexOf("<ContactId>") - "<ContactId>".Length);
                        string strConName = strResult.Substring(strResult.IndexOf("<ContactName>") + "<ContactName>".Length, strResult.IndexOf("</ContactName>") - strResult.IndexOf("<ContactName>") - "<ContactName>".Length);
                        string strConInfo = strResult.Substring(strResult.IndexOf("<ConInfo>") + "<ConInfo>".Length, strResult.IndexOf("</ConInfo>") - strResult.IndexOf("<ConInfo>") - "<ConInfo>".Length);
                        // strResult is cut past </Con> before the node is built, so the next pass
                        // reads the next contact.
                        strResult = strResult.Substring(strResult.IndexOf("</Con>") + "</Con>".Length);
                        TreeNode node = new TreeNode();
                        node.Name = strConId;
                        node.Text = strConName;
                        // Uses the same contact Tag layout as the other methods. Only
                        // SelectedImageIndex is set; ImageIndex keeps its default.
                        node.Tag = "3827329D-8575-4344-8597-421720351D5E," + strConInfo;
                        node.SelectedImageIndex = 2;
                        // A null BookCtr throws here on the first contact and is caught below.
                        // Nodes passed before any failure are not taken back.
                        BookCtr.addItemNodes(node);
                    }
                }
            }
            catch
            {
                MessageBox.Show("Corporate address book failed to initialize!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }
    }
    #endregion
}
