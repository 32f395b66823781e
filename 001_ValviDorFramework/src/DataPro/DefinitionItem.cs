/*
 * Loads, edits and saves a line-based definition as a tree of items: top-level statements and
 * section items, each section owning a nested list of channels, scalings, recorder entries, views,
 * inputs or CAN messages. Read turns each trimmed line into a typed item and tracks the list it
 * belongs to, Write walks the tree back out, and the lookup and rescale methods find sections by
 * type and entries by name. The gateway variant starts from a fixed template, merges comments and
 * sorts CAN messages after reading, and on writing builds a fresh file holding only the channels,
 * inputs and scalings its CAN channels name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValviDor.Framework.UnitsOfMeasure;

using SerializableAttribute = System.SerializableAttribute;

namespace ValviDor.Framework.DataPro
{
    /// <summary>
    /// Ordered list of items that also records whether its contents are written in hexadecimal;
    /// section children and nested item lists use this type, so the lookup and write code treats
    /// every level alike.
    /// </summary>
    [Serializable()]
    public class SectionList : List<BaseItem>
    {
        /// <summary>
        /// Returns the first item whose name matches ignoring case, or null when none does; items
        /// with a null or empty name are skipped, so looking up "rpm" finds an item named "RPM".
        /// </summary>
        public BaseItem this[string Name]
        {
            get { return Find((item) => !String.IsNullOrEmpty(item.Name) && item.Name.Equals(Name, StringComparison.InvariantCultureIgnoreCase)); }
        }
        /// <summary>
        /// Places newItem next to the first item whose ToString text equals Text exactly
        /// (case-sensitive): before it when after is false, after it when true. Example: in [A, B]
        /// with Text matching B at index 1 and after true, the new item lands at index 2. With no
        /// match the item is appended, so it is added in every case.
        /// </summary>
        public void Insert(string Text, BaseItem newItem, bool after)
        {
            BaseItem item = Find((i) => { return !String.IsNullOrEmpty(i.ToString()) && Text.Equals(i.ToString()); });
            if (item != null)
            {
                Insert(IndexOf(item) + (after ? 1 : 0), newItem);
                return;
            }
            Add(newItem);
        }
        /// <summary>
        /// When set, WriteSection emits a HEX line ahead of this list's items; Read sets it when a
        /// hex statement appears while this list is open.
        /// </summary>
        public bool Hexadecimal { get; set; }
    }

    /// <summary>
    /// The top-level list of a definition: statements and section items in file order, with section
    /// contents reached through the accessors below.
    /// </summary>
    [Serializable()]
    public class DefinitionFile : SectionList
    {
        public DefinitionFile()
        {
        }
        // Section Accessors
        public SectionList Channels { get { return GetSectionList(SectionItem.SectionType.Channels); } }
        /// <summary>
        /// Each accessor scans the top level for the first section of its type on every call and
        /// returns null when the file has none, so callers must null-check before counting or
        /// adding.
        /// </summary>
        public SectionList Recorder { get { return GetSectionList(SectionItem.SectionType.Recorder); } }
        public SectionList Scalings { get { return GetSectionList(SectionItem.SectionType.Scalings); } }
        public SectionList CanMessages { get { return GetSectionList(SectionItem.SectionType.CanMessages); } }
        public SectionList Inputs { get { return GetSectionList(SectionItem.SectionType.Inputs); } }
        public SectionList Views { get { return GetSectionList(SectionItem.SectionType.Views); } }

        //returns a reference to the specified section collection by type
        protected SectionItem GetSection(SectionItem.SectionType stype)
        {
            // Linear scan in which the first section of the requested type wins, so a second
            // header of the same type is never returned here.
            SectionItem foundSection = null;
            SectionItem item;
            foreach (BaseItem baseItem in this)
            {
                if (baseItem is SectionItem)
                {
                    item = baseItem as SectionItem;
                    if (item.GetSectionType() == stype)
                    {
                        foundSection = item;
                        break;
                    }
                }
            }
            return foundSection;
        }

        //returns a reference to the specified section collection by type
        private SectionList GetSectionList(SectionItem.SectionType stype)
        {
            SectionItem collectionItem = GetSection(stype);
            if (collectionItem != null)
                return collectionItem.Items;
            return null;
        }

        /// <summary>
        /// Searches Channels first, then Recorder, and stops at the first SetItem found by name;
        /// value stays 0 and false is returned when neither section has one. Because the name
        /// indexer returns only the first item of that name, a section whose first match is not a
        /// SetItem is passed over even if a later SetItem shares the name. Read hands this method
        /// to each ScalingItem it creates.
        /// </summary>
        public bool GetVariable(string name,out int value)
        {
            value = 0;
            bool varFound = false;
            SectionList[] sections = new SectionList[] { Channels, Recorder };
            BaseItem item;
            SetItem si;
            foreach (SectionList section in sections)
            {
                if (section != null && section.Count > 0)
                {
                    item = section[name];
                    if (item != null)
                    {
                        si = item as SetItem;
                        if (si != null)
                        {
                            value = si.Value;
                            varFound = true;
                            break;
                        }
                    }
                }
            }
            return varFound;
        }
        /// <summary>
        /// Uses the same search order as GetVariable and stops after updating the first SetItem, so
        /// a Recorder variable changes only when Channels has no SetItem of that name.
        /// </summary>
        public bool SetVariable(string name, int value)
        {
            bool varFound = false;

            SectionList[] sections = new SectionList[] { Channels, Recorder };
            BaseItem item;
            SetItem si;
            foreach (SectionList section in sections)
            {
                if (section != null && section.Count > 0)
                {
                    item = section[name];
                    if (item != null)
                    {
                        si = item as SetItem;
                        if (si != null)
                        {
                            si.Value = value;
                            varFound = true;
                            break;
                        }
                    }
                }
            }
            return varFound;
        }

        /// <summary>
        /// True when the Channels or the Scalings section is absent; the other sections play no
        /// part.
        /// </summary>
        public bool IsEmpty { get { return (Channels == null || Scalings == null); } }
        /// <summary>
        /// True only for the shape CreateDefault produces, with both sections present and holding
        /// no items. An absent section yields false through IsEmpty instead of failing on Count.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                if (IsEmpty)
                    return false;
                return (Channels.Count == 0 && Scalings.Count == 0);
            }
        }

        // replace the collection with a default definition
        public void CreateDefault()
        {
            // Drops any previous content so the default holds exactly these four top-level items.
            Empty();

            Add(new StatementItem("NEW_DEFINITION"));
            Add(new SectionItem(SectionItem.SectionType.Channels));
            Add(new SectionItem(SectionItem.SectionType.Scalings));
            Add(new StatementItem("DONE"));
        }

        // completely empty the collection
        public void Empty()
        {
            this.Clear();
        }

        // read the items from the disk
        public virtual bool Read(StreamReader reader)
        {
            // A null reader yields false without touching the current content.
            if (reader == null)
                return false;

            bool result = false;

            // The list is cleared before parsing, so a read that stops partway leaves only the
            // items parsed so far.
            Empty();

            try
            {
                String statement;
                BaseItem item = null;
                // Target for the next non-statement item: null before the first section, then a
                // section's child list, or the child list of the last added item that has one,
                // such as a CAN message or multiplex entry.
                SectionList currentList = null;
                // Child list of the most recently created CAN message, kept so a multiplex line
                // can return to it after the parser has descended elsewhere.
                SectionList messageList = null;
                SectionItem.SectionType sectionType = SectionItem.SectionType.Unknown;
                // Channel numbers follow the order ChannelItems are created, starting at 0; the
                // counter advances even when Parse later rejects the line.
                ushort chnNumber = 0;

                // read all the lines
                while (reader.Peek() != -1)
                {
                    // Lines are trimmed before classification, so indentation carries no meaning.
                    statement = reader.ReadLine().Trim();
                    item = null;

                    // create a 'blank' item if necessary
                    if (BlankItem.IsStatement(statement))
                    {
                        item = new BlankItem();
                    }
                    else if (CommentItem.IsStatement(statement))
                    {
                        item = new CommentItem();
                    }
                    else // check if it is a section item
                    {
                        // A line naming a section starts a new SectionItem; any other line is
                        // classified by the section currently open.
                        sectionType = SectionItem.GetSectionType(statement);
                        if (sectionType == SectionItem.SectionType.Unknown)
                        {
                            // Before any section is open, unrecognised lines stay at the top level
                            // as statements.
                            if (currentList == null)
                            {
                                item = new StatementItem();
                            }
                            else if (ReferenceEquals(currentList, Channels))
                            {
                                // Identity comparison against each accessor decides which section
                                // is open; a line matching no type for that section leaves item
                                // null and falls through to the global checks below.
                                if (ChannelItem.IsStatement(statement))
                                    item = new ChannelItem(chnNumber++);
                                else if (SetItem.IsStatement(statement))
                                    item = new SetItem();
                            }
                            else if (ReferenceEquals(currentList, Scalings))
                            {
                                // The scaling receives this file's GetVariable method as its
                                // lookup delegate.
                                if (ScalingItem.IsStatement(statement))
                                    item = new ScalingItem(GetVariable);
                            }
                            else if (ReferenceEquals(currentList, Recorder))
                            {
                                if (RecordItem.IsStatement(statement))
                                    item = new RecordItem();
                                else if (SetItem.IsStatement(statement))
                                    item = new SetItem();
                            }
                            else if (ReferenceEquals(currentList, Views))
                            {
                                if (ViewItem.IsStatement(statement))
                                    item = new ViewItem();
                            }
                            else if (ReferenceEquals(currentList, Inputs))
                            {
                                if (InputItem.IsStatement(statement))
                                    item = new InputItem();
                            }
                            else if (ReferenceEquals(currentList, CanMessages))
                            {
                                if (CanMessageItem.IsStatement(statement))
                                {
                                    // The message's child list becomes the target for following
                                    // lines through the descend step after Parse.
                                    item = new CanMessageItem();
                                    messageList = item.Items;
                                }
                            }
                            // if it wasn't found in the current section, check the global list
                            if (item == null)
                            {
                                // Global fallback: a CAN message line from any position switches
                                // to the CanMessages section, or to the top level when the file
                                // has none; a CAN channel joins whatever list is open; a multiplex
                                // line first returns to the latest message's child list. Example:
                                // message M, channel C1, multiplex X, channel C2 places C1 and X
                                // under M and, when X has a child list, C2 under X.
                                if (CanMessageItem.IsStatement(statement))
                                {
                                    item = new CanMessageItem();
                                    messageList = item.Items;
                                    currentList = CanMessages;
                                }
                                else if (CanChannelItem.IsStatement(statement))
                                {
                                    item = new CanChannelItem();
                                }
                                else if (CanMultiplexItem.IsStatement(statement))
                                {
                                    item = new CanMultiplexItem();
                                    currentList = messageList;
                                }
                                else
                                {
                                    // Anything else becomes a plain statement, which goes to the
                                    // top level below.
                                    item = new StatementItem();
                                }
                            }
                        }
                        else
                        {
                            // The header's SectionItem supplies the child list that later lines
                            // fill; when it has none, the line is skipped entirely and not added.
                            item = new SectionItem();
                            currentList = item.Items;
                            if (currentList == null)
                                continue;
                        }
                    }
                    // if we got an item parse the text into the object and add it to the list
                    if (item != null && item.Parse(statement))
                    {
                        // Lines whose Parse fails are dropped. Statements and section headers go
                        // to the top level, as does everything while no list is open; a hex
                        // statement is not stored but flags the open list, and is dropped when no
                        // list is open.
                        if (currentList == null || (item is StatementItem) || (item is SectionItem))
                        {
                            if (item.IsHexStatement)
                            {
                                if (currentList != null)
                                    currentList.Hexadecimal = true;
                            }
                            else
                                Add(item);
                        }
                        else
                        {
                            // Other items join the open list, and an item with its own child list
                            // becomes the new target, which is how CAN channels end up nested
                            // under their message.
                            currentList.Add(item);
                            if (item.Items != null)
                                currentList = item.Items;
                        }
                    }
                }
                // Reached only when the whole stream was consumed; an IOException returns false,
                // while other exceptions propagate to the caller.
                result = true;
            }
            catch (IOException)
            { }
            return result;
        }

        // read the items from the disk
        public bool Read(String path)
        {
            // An empty path or absent file yields false before anything is cleared.
            if (String.IsNullOrEmpty(path) || !File.Exists(path))
                return false;

            bool result = false;

            try
            {
                // The reader is disposed whether or not parsing succeeds; exceptions other than
                // IOException pass through.
                using (StreamReader reader = new StreamReader(path))
                {
                    result = Read(reader);
                }
            }
            catch (IOException)
            { }

            return result;
        }

        // write the items to the disk
        protected void WriteSection(StreamWriter writer, SectionList section)
        {
            // Output is depth-first: an item's line, then its children, each child list preceded
            // by HEX when flagged. With FilterComments set, comment and blank lines are skipped
            // but any children they hold are still written. Each item is written as its ToString
            // text.
            if (section.Hexadecimal)
                writer.WriteLine("HEX");
            foreach (BaseItem item in section)
            {
                if (!BaseItem.FilterComments || ((!(item is CommentItem)) && !(item is BlankItem)))
                    writer.WriteLine(item);
                if (item.Items != null)
                    WriteSection(writer, item.Items);
            }
        }

        // write the items to the disk
        public virtual bool Write(StreamWriter writer, bool noComments)
        {
            if (writer == null)
                return false;

            bool result = false;

            // FilterComments is static, so the flag is shared by every item for the duration of
            // this write and set back to false afterwards, including after an IOException.
            BaseItem.FilterComments = noComments;

            try
            {
                WriteSection(writer, this);

                writer.Flush();
                // On success the writer is closed here, so the caller cannot write more to it
                // afterwards.
                writer.Close();

                result = true;
            }
            catch (IOException)
            { }
            BaseItem.FilterComments = false;
            return result;
        }

        // write the items to the disk
        public bool Write(String path, bool noComments)
        {
            // An empty path yields false; an absent parent directory is created first, and
            // StreamWriter replaces any existing file at the path.
            if (String.IsNullOrEmpty(path))
                return false;

            // create the directory if it is missing
            String dir = Path.GetDirectoryName(path);
            if (!String.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            bool result = false;

            try
            {
                using (StreamWriter writer = new StreamWriter(path))
                {
                    result = Write(writer, noComments);
                }
            }
            catch (IOException)
            { }

            return result;
        }

        // get the scaling item by channel name
        public ScalingItem GetScaling(String channelName)
        {
            // Returns the first ScalingItem whose ChannelName matches ignoring case, or null for
            // an empty name, an absent Scalings section or no match.
            if (String.IsNullOrEmpty(channelName) || Scalings == null)
                return null;

            ScalingItem foundItem = null;
            ScalingItem item;
            foreach (BaseItem scaling in Scalings)
            {
                if (scaling is ScalingItem)
                {
                    item = scaling as ScalingItem;
                    if (item.ChannelName.Equals(channelName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        foundItem = item;
                        break;
                    }
                }
            }
            return foundItem;
        }

        // get the scaling names by channel name
        public StringCollection GetScalingNames(String channelName)
        {
            // Always returns a collection, empty rather than null when nothing matches, holding
            // every scaling name for the channel in section order, whereas GetScaling stops at the
            // first.
            StringCollection names = new StringCollection();
            if (String.IsNullOrEmpty(channelName))
                return names;

            if (Scalings != null)
            {
                ScalingItem item;
                foreach (BaseItem scaling in Scalings)
                {
                    if (scaling is ScalingItem)
                    {
                        item = scaling as ScalingItem;
                        if (item.ChannelName.Equals(channelName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            names.Add(item.Name);
                        }
                    }
                }
            }
            return names;
        }

        public ScalingItem RescaleItem(String channelName, UnitType ut)
        {
            // Works on a clone, so the stored scaling, views and variables keep their values; null
            // when the channel has no scaling.
            ScalingItem scaling = GetScaling(channelName);
            if (scaling == null)
                return null;

            ScalingItem newScaling = scaling.Clone() as ScalingItem;

            newScaling.Rescale(ut);

            return newScaling;
        }

        public ScalingItem Rescale(String channelName, UnitType ut)
        {
            // Changes the stored scaling in place, then brings dependents in line with it: the
            // view named after the channel and the variables used by calibration outputs.
            ScalingItem oldScaling = GetScaling(channelName);
            if (oldScaling == null)
                return null;

            String scalingName = oldScaling.Name; // save the name of a the original unit
            oldScaling.Rescale(ut); // modifies the values in place

            // fix up the view item to use the new scaling
            ViewItem view = Views == null ? null : Views[channelName] as ViewItem;
            // The view is updated only if it still names the old scaling (compared ignoring case);
            // it then takes the rescaled name and a picture derived from its previous one.
            if (view != null && (String.Compare(view.ScalingName, scalingName, true) == 0))
            {
                view.ScalingName = oldScaling.Name;
                view.Picture = oldScaling.GetPicture(view.Picture);
            }

            // Calibration outputs that refer to a variable push their new value to the matching
            // SetItem in Channels or Recorder, and a null calibration array counts as empty. A
            // variable with no matching SetItem stays as it was, since SetVariable just returns
            // false.
            foreach (CalibPoint point in oldScaling._calib ?? new CalibPoint[0])
            {
                CalibValue value = point.Out;
                if (value.IsVariable())
                {
                    SetVariable(point.Out.Variable, point.Out.Value);
                }
            }

            return oldScaling;
        }
    }

    // Gateway File Class
    public class GatewayFile : DefinitionFile
    {
        /// <summary>
        /// A new gateway file starts as the template rather than empty; Read clears it before
        /// loading.
        /// </summary>
        public GatewayFile()
        {
            CreateGatewayTemplate(this);
        }
        /// <summary>
        /// Set by Read when any top-level CAN message reports Extended.
        /// </summary>
        public bool Extended { get; set; }
        /// <summary>
        /// Appends, without clearing, the fixed layout: definition statement, Channels, Scalings,
        /// Inputs, a hexadecimal CanMessages section, then DECIMAL and DONE. Since the CanMessages
        /// list is flagged, WriteSection emits HEX just before the message lines and the DECIMAL
        /// statement follows them.
        /// </summary>
        static void CreateGatewayTemplate(DefinitionFile dFile)
        {
            dFile.Add(new StatementItem("NEW_DEFINITION"));
            dFile.Add(new SectionItem(SectionItem.SectionType.Channels));
            dFile.Add(new SectionItem(SectionItem.SectionType.Scalings));
            dFile.Add(new SectionItem(SectionItem.SectionType.Inputs));
            SectionItem canMessages = new SectionItem(SectionItem.SectionType.CanMessages);
            canMessages.Items.Hexadecimal = true;
            dFile.Add(canMessages);
            dFile.Add(new StatementItem("DECIMAL"));
            dFile.Add(new StatementItem("DONE"));
        }

        // use the can messages to build a complete set of sections
        private void BuildSections(SectionList items, DefinitionFile gwFile)
        {
            // Walks the message tree depth first. Each message adds a comment line to the target's
            // Channels, Inputs and Scalings and is itself added to the target's CanMessages. Each
            // CAN channel copies over the channel and input of the same name (matched ignoring
            // case) and its scaling from this file, but only when all three exist; otherwise
            // nothing is copied for it.
            ChannelItem gwChannel = null;
            InputItem gwInput = null;
            ScalingItem gwScaling = null;
            String comment;

            foreach (BaseItem item in items)
            {
                // we start with messages
                if (item is CanMessageItem)
                {
                    comment = item.Comment;
                    if (String.IsNullOrEmpty(comment))
                        comment = "\\ " + item.DisplayName + "H";
                    gwFile.Channels.Add(new CommentItem(comment));
                    gwFile.Inputs.Add(new CommentItem(comment));
                    gwFile.Scalings.Add(new CommentItem(comment));

                    // The same message object is added, so its children are written from the
                    // target as well.
                    gwFile.CanMessages.Add(item);
                }
                if (item is CanChannelItem && Channels != null  && Inputs != null && Scalings != null)
                {
                    gwChannel = Channels[item.Name] as ChannelItem;
                    gwInput = Inputs[item.Name] as InputItem;
                    gwScaling = GetScaling(item.Name);
                    if (gwChannel != null && gwInput != null && gwScaling != null)
                    {
                        gwFile.Channels.Add(gwChannel);
                        gwFile.Inputs.Add(gwInput);
                        gwFile.Scalings.Add(gwScaling);
                    }
                }
                // Recursing into child lists is what reaches channels nested under messages and
                // multiplex entries.
                if (item.Items != null)
                    BuildSections(item.Items, gwFile);
            }
        }
        // sort all the messages and channels in storage location order
        public static void RecursiveSort(SectionList items)
        {
            // Sorts each child list before its parent list, all with CompareItem. List.Sort is not
            // stable, so items that compare as equal, such as comments or items of unrelated
            // kinds, may change order.
            foreach (BaseItem item in items)
            {
                if (item.Items != null)
                    RecursiveSort(item.Items);
            }

            items.Sort(CompareItem);
        }

        // remove all the blank entries
        private static void RemoveBlanks(SectionList items)
        {
            // Walks backwards so RemoveAt does not shift items not yet visited; children are
            // cleaned first, and a removed comment's children are removed with it.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i].Items != null)
                    RemoveBlanks(items[i].Items);
                if ((items[i] is BlankItem) || (items[i] is CommentItem))
                    items.RemoveAt(i);
            }
        }

        public override bool Write(System.IO.StreamWriter writer, bool noComments)
        {
            // Builds a separate DefinitionFile from the template and writes that instead of this
            // list, so Recorder, Views and extra top-level statements are not written. Without a
            // CanMessages section the bare template is written.
            DefinitionFile gwFile = new DefinitionFile();
            CreateGatewayTemplate(gwFile);
            if (CanMessages == null)
                return gwFile.Write(writer, noComments);

            // Sorting reorders this file's own messages, not just the output.
            RecursiveSort(CanMessages);

            BuildSections(CanMessages, gwFile);

            return gwFile.Write(writer, noComments);
        }

        private String GetFirstChannelName(SectionList items)
        {
            // Depth-first search that stops at the first CAN channel or at the first item with a
            // child list, returning whatever that subtree yields, which may be empty. Example:
            // children [multiplex with an empty child list, channel C] yield an empty name.
            String chName = String.Empty;
            foreach (BaseItem item in items)
            {
                if (item is CanChannelItem)
                {
                    chName = item.Name;
                    break;
                }
                if (item.Items != null)
                {
                    chName = GetFirstChannelName(item.Items);
                    break;
                }
            }
            return chName;
        }

        private String FindMessageComment(String chName)
        {
            // Walks Channels keeping the text of the latest comment and stops at the ChannelItem
            // whose name equals chName exactly. Example: [comment A, ch1, comment B, ch2] with
            // chName ch2 gives B; an unknown name gives the last comment in the section.
            String comment = String.Empty;
            for (int i = 0; i < Channels.Count; i++)
            {
                if (Channels[i] is CommentItem)
                {
                    comment = Channels[i].CommentText;
                }
                if ((Channels[i] is ChannelItem) && Channels[i].Name.Equals(chName))
                    break;
            }

            return comment;
        }

        // merge the comments
        private void MergeComments()
        {
            // Each message takes the comment that precedes its first channel in the Channels
            // section, keeping its own comment when no channel name or comment is found.
            if (Channels == null || CanMessages == null || Channels.Count == 0 || CanMessages.Count == 0)
                return;

            String msgComment;
            String chName;
            foreach (BaseItem msg in CanMessages)
            {
                if (msg is CanMessageItem)
                {
                    msgComment = msg.CommentText;

                    chName = GetFirstChannelName(msg.Items); // get first channel name
                    if (!String.IsNullOrEmpty(chName))
                    {
                        msgComment = FindMessageComment(chName);
                        if (!String.IsNullOrEmpty(msgComment))
                        {
                            msg.CommentText = msgComment;
                        }
                    }
                }
            }
        }

        // read the items from the disk
        public override bool Read(StreamReader reader)
        {
            // The base read must succeed; an empty or absent CanMessages section is a valid result
            // with no further processing.
            if (!base.Read(reader))
                return false;

            if (CanMessages == null || CanMessages.Count == 0)
                return true;

            MergeComments();
            // Comment and blank items are stripped from the message tree before sorting, since
            // CompareItem treats them as equal to every item.
            RemoveBlanks(CanMessages);
            RecursiveSort(CanMessages);

            // find out if we are an extended id style
            Extended = false;
            // Only top-level messages are checked, and one extended message marks the whole file.
            CanMessageItem msg = null;
            foreach (BaseItem item in CanMessages)
            {
                if (item is CanMessageItem)
                {
                    msg = item as CanMessageItem;
                    if (msg.Extended)
                    {
                        Extended = true;
                        break;
                    }
                }
            }
            return true;
        }

        // compare two arbitrary items
        static int CompareItem(BaseItem x, BaseItem y)
        {
            // Orders messages by ID, channels by StartBit and multiplex entries by ModeSignal, and
            // puts any channel before any multiplex entry; all other pairs, and equal keys,
            // compare as 0. Example: channels at start bits 16 and 0 sort as 0 then 16, and a
            // multiplex entry in the same list follows both.
            if (x is CanMessageItem && y is CanMessageItem)
            {
                CanMessageItem cx = x as CanMessageItem;
                CanMessageItem cy = y as CanMessageItem;
                if (cx.ID > cy.ID) return 1;
                if (cx.ID < cy.ID) return -1;
            }
            if (x is CanChannelItem && y is CanChannelItem)
            {
                CanChannelItem cx = x as CanChannelItem;
                CanChannelItem cy = y as CanChannelItem;
                if (cx.StartBit > cy.StartBit) return 1;
                if (cx.StartBit < cy.StartBit) return -1;
            }
            if (x is CanMultiplexItem && y is CanMultiplexItem)
            {
                CanMultiplexItem cx = x as CanMultiplexItem;
                CanMultiplexItem cy = y as CanMultiplexItem;
                if (cx.ModeSignal > cy.ModeSignal) return 1;
                if (cx.ModeSignal < cy.ModeSignal) return -1;
            }

            if (x is CanMultiplexItem && y is CanChannelItem)
            {
                return 1;
            }
            if (x is CanChannelItem && y is CanMultiplexItem)
            {
                return -1;
            }
            return 0;
        }

        // return a list of the CanChannel entries that overap the supplied multiplex entry
        public static void GetOverlapList(ref SectionList overlaps, SectionList parent, CanMultiplexItem muxItem)
        {
            // Collects every CAN channel anywhere under parent whose bit map shares at least one
            // bit with the multiplex entry's; masks 0xFF00 and 0x0F00 overlap, 0xFF00 and 0x00FF
            // do not. overlaps must be non-null, and results are appended to it rather than
            // replacing its contents.
            ulong muxMask = (muxItem as ICanBusData).DataBitMap;
            foreach (BaseItem item in parent)
            {
                if (item is CanChannelItem)
                {
                    if ((muxMask & (item as ICanBusData).DataBitMap) > 0)
                        overlaps.Add(item);
                }
                if (item.Items != null)
                    GetOverlapList(ref overlaps, item.Items, muxItem);
            }
        }

        // return a list of the CAN data entries that overlap the supplied channel entry
        public static void GetOverlapList(ref SectionList overlaps, SectionList parent, CanChannelItem chItem)
        {
            // Unlike the multiplex variant, this checks only parent's direct items, accepts any
            // CAN data type and skips items whose name equals chItem's (case-sensitive).
            ulong chMask = (chItem as ICanBusData).DataBitMap;
            foreach (BaseItem item in parent)
            {
                if (item is ICanBusData)
                {
                    if (!chItem.Name.Equals(item.Name) && ((chMask & (item as ICanBusData).DataBitMap) > 0))
                        overlaps.Add(item);
                }
            }
        }
 
        
        // checks for overlaps in databitmaps
        static void CheckOverlap(SectionList items, BaseItem testItem)
        {
            // Compares testItem against each other CAN channel in the same list and adds one error
            // per overlapping channel; items without CAN data are ignored.
            if (!(testItem is ICanBusData))
                return;

            ulong testMask = (testItem as ICanBusData).DataBitMap;
            foreach (BaseItem item in items)
            {
                if (item is CanChannelItem)
                {
                    if (!ReferenceEquals(testItem, item))
                    {
                        if ((testMask & ((item as ICanBusData).DataBitMap)) > 0)
                            testItem.Errors.Add(String.Format("Overlaps channel {0} in message data", item.Name));
                    }

                }
            }
        }
        // checks for overlaps in databitmaps
        static void CheckOverlapItems(SectionList items)
        {
            // Each item is checked only against its siblings, list by list down the tree, so two
            // overlapping CAN channels each receive an error.
            foreach (BaseItem item in items)
            {
                CheckOverlap(items, item);
                if (item.Items != null)
                    CheckOverlapItems(item.Items);
            }
        }
        // Returns the number of entries we have with exactly this ID
        public int MessageCount(UInt32 ID)
        {
            // Counts only top-level messages of the CanMessages section with exactly this ID.
            return CanMessages.FindAll((msg) => (msg is CanMessageItem) && (msg as CanMessageItem).ID == ID).Count;
        }

        // returns the number of channels with this name
        public int ChannelCount(SectionList items, String chName)
        {
            // Recursive and case-sensitive, so channels nested under multiplex entries are counted
            // too.
            int count = 0;
            foreach (BaseItem item in items)
            {
                if (item is CanChannelItem)
                {
                    if (item.Name.Equals(chName))
                        count++;
                }
                if (item.Items != null)
                    count += ChannelCount(item.Items, chName);
            }
            return count;
        }

        // returns true if the entire can data field is used by the supplied items
        public static bool CanDataFull(SectionList items)
        {
            // ORs the bit maps of the direct items; true only when all 64 bits are covered, e.g.
            // 0x00000000FFFFFFFF together with 0xFFFFFFFF00000000. Nested items are not included.
            ulong mask = 0;
            ICanBusData cbchannel;
            foreach (BaseItem item in items)
            {
                if (item is ICanBusData)
                {
                    cbchannel = item as ICanBusData;
                    mask |= cbchannel.DataBitMap;
                }
            }
            return mask == UInt64.MaxValue;
        }

        // ensures that only one message uses a given ID and initiates a check for overlapping CanChannelItems
        public int Validate()
        {
            // The return value counts duplicate-ID and empty-message errors only; overlap findings
            // are recorded in item Errors but not counted. Two messages sharing an ID add 2, one
            // per message. This method appends to the Errors lists without clearing them.
            int Errors = 0;

            if (CanMessages == null || CanMessages.Count == 0)
                return Errors;

            CanMessageItem msg = null;
            foreach (BaseItem item in CanMessages)
            {
                if (item is CanMessageItem)
                {
                    msg = item as CanMessageItem;
                    if (MessageCount(msg.ID) > 1)
                    {
                        msg.Errors.Add("Duplicate message CAN ID exists");
                        Errors++;
                    }
                    if (msg.Items.Count == 0)
                    {
                        msg.Errors.Add("Message has no channels defined");
                        Errors++;
                    }
                    else
                    {
                        CheckOverlapItems(msg.Items);
                    }
                }
            }
            return Errors;
        }
    }
}
