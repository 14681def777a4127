/*
 * Rebuilds the address lists of a board, its modules and their submodules from the I/O data each
 * one carries, choosing one of three numbering schemes from the lower-cased Protocol string. Each
 * scheme walks the board's own VirtualSubmoduleItem first, then every module in Modules order
 * whose ModuleID differs from EmptyModuleId, and within a module its inputs, its outputs and then
 * each of its SubModules. The counters are declared once at the top and carry across all of these
 * units, so an entry's address depends on everything visited before it. A unit with IoData gets a
 * fresh AddressItems collection, the board collection gathers every entry, and a module collection
 * also gathers its submodules' entries. The EDS scheme fills a second set of EDSAddressItems lists
 * the same way, and a messenger broadcast plus two property notifications announce the result.
 */
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.Drawing.Design;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using Xceed.Wpf.Toolkit;

namespace RenveLix.Model
{
    public partial class CommBoardModel : AioBoxbase
    {
        /// <summary>
        /// The lists reflect the configuration only as of the last call, because each call rebuilds
        /// them from scratch and reuses nothing from an earlier one. A null Protocol or one not
        /// listed in any branch leaves both board lists empty and the module lists untouched. The
        /// update message and property notifications are still sent in that case.
        /// </summary>
        public void UpdateItemAddress()
        {
            // Counters for the gateway scheme: running indexes for input bits, non-bit inputs,
            // output bits and non-bit outputs. All four start at 0 and are shared by the board,
            // every module and every submodule. The first input bit anywhere therefore gets 0, and
            // each unit continues where the previous one stopped.
            uint exiBITIndex = 0;
            uint exi16Index = 0;
            uint exoBITIndex = 0;
            uint exo16Index = 0;
            // Byte offsets for the second scheme, with inputs and outputs counted separately from
            // 0. Unlike the gateway counters, both bit-mapped and whole items move them by
            // DataItemDatalength.
            uint inIndex = 0;
            uint outIndex = 0;
            // The EDS-scheme counters start at 1, not 0, so the first bool input byte is tagged
            // I01 and the first length-2 input is also I01. Bool bytes and items of length 2, 4
            // and 8 each have their own input and output counter. The same tag text therefore
            // recurs under different prefixes.
            uint exiIndex = 1;
            uint exoIndex = 1;
            uint exiWordIndex = 1;
            uint exoWordIndex = 1;
            uint exi32Index = 1;
            uint exo32Index = 1;
            uint exi64Index = 1;
            uint exo64Index = 1;

            // These are the address prefixes handed to the EDS-scheme AddressItem constructor; the
            // first of each pair is used for inputs and the second for outputs. The bool pair is
            // chosen for bit-mapped items, and the word, dword and lint pairs for a
            // DataItemDatalength of 2, 4 and 8.
            string eds_io_bool_address_el_e3_prefix = ("%IX0.");
            string eds_io_bool_address_pd_e3_prefix = ("%QX0.");
            string eds_io_word_address_el_e3_prefix = ("%IW");
            string eds_io_word_address_pd_e3_prefix = ("%QW");
            string eds_io_dword_address_el_e3_prefix = ("%ID");
            string eds_io_dword_address_pd_e3_prefix = ("%QD");
            string eds_io_lint_address_el_e3_prefix = ("%ML");
            string eds_io_lint_address_pd_e3_prefix = ("%ML");

            // Both board lists are emptied before any branch runs, so the gateway and byte-offset
            // schemes end with an empty EDSAddressItems, and an unmatched Protocol ends with both
            // lists empty. Clear works on the existing instances, so anything holding them sees
            // them empty too.
            AddressItems.Clear();
            EDSAddressItems.Clear();

            // Gateway scheme: each entry carries the board's Guid and fills exactly one of four
            // nullable address slots with the other three null. The slots are input bit, non-bit
            // input, output bit and non-bit output, so the position of the filled argument records
            // which counter produced the number. ToLower lets the E1, E2 and E3 prefixes match in
            // either case.
            if (Protocol?.ToLower() == ("e1网关") || Protocol?.ToLower() == ("e2网关") || Protocol?.ToLower() == ("e3网关"))
            {
                // Without board IoData this block is skipped, and AddressItems remains the
                // collection cleared above, which the module loop then appends to.
                if (VirtualSubmoduleItem?.IoData != null)
                {
                    // Entries are gathered in a new collection and swapped in at the end of the
                    // block, so the property is replaced rather than filled item by item.
                    ObservableCollection<AddressItem> addressItems = new ObservableCollection<AddressItem>();

                    if (VirtualSubmoduleItem.IoData.Input != null)
                    {
                        foreach (var input in VirtualSubmoduleItem.IoData.Input)
                        {
                            // A bit-mapped item is expanded into its individual bits. Any other
                            // item becomes a single entry numbered by the non-bit counter.
                            if (input.InBit)
                            {
                                // The loop covers every bit of the item, DataItemDatalength * 8 of
                                // them, named or not, so the bit counter moves by the item's full
                                // width. For a length of 2 with 5 named bits starting at n, the
                                // entries get n to n+4 and the counter ends at n+16.
                                for (int i = 0; i < input.DataItemDatalength * 8; i++)
                                {
                                    if (i < input.BitDataItem.Count)
                                    {
                                        // A named bit takes its text from BitDataItem[i]. The
                                        // post-increment hands out the current index and then
                                        // moves the counter on.
                                        addressItems.Add(new AddressItem(Guid, (SlotNum.ToString() + ("_") + DisplayName), input.BitDataItem[i].Text, exiBITIndex++, null, null, null));
                                    }
                                    else
                                    {
                                        // Bits beyond the named list produce no entry at board
                                        // level but still consume an index, which keeps later
                                        // items aligned to this item's width. At this level an
                                        // item with no named bits yields no entry at all, unlike
                                        // in the module and submodule loops below.
                                        exiBITIndex++;
                                    }
                                }
                            }
                            else
                            {
                                // A non-bit item gets one entry at the current input index, using
                                // the item's own Text.
                                addressItems.Add(new AddressItem(Guid, SlotNum + ("_") + DisplayName, input.Text, null, exi16Index, null, null));
                                // The counter advances by half the EnumTypeHelper.GetLength
                                // result, rounded up. A length of 1 or 2 moves it by 1 and a
                                // length of 3 or 4 moves it by 2, so the next item starts on the
                                // next free slot.
                                exi16Index += (uint)(EnumTypeHelper.GetLength(input.DataType) / 2 + EnumTypeHelper.GetLength(input.DataType) % 2);
                            }
                        }
                    }
                        
                    
                    // Outputs repeat the input logic with the output counters, so input and output
                    // numbering in this scheme never affect each other.
                    if (VirtualSubmoduleItem.IoData.Output != null)
                    {
                        foreach (var output in VirtualSubmoduleItem.IoData.Output)
                        {
                            if (output.InBit)
                            {
                                // As for inputs, the loop steps through the full bit width, so
                                // exoBITIndex moves by DataItemDatalength * 8 per bit-mapped
                                // output.
                                for (int i = 0; i < output.DataItemDatalength * 8; i++)
                                {
                                    if (i < output.BitDataItem.Count)
                                    {
                                        // The output bit index goes in the third address slot, and
                                        // both input slots stay null.
                                        addressItems.Add(new AddressItem(Guid, SlotNum + ("_") + DisplayName, output.BitDataItem[i].Text, null, null, exoBITIndex++, null));
                                    }
                                    else
                                    {
                                        // An unnamed output bit reserves its index without adding
                                        // an entry.
                                        exoBITIndex++;
                                    }
                                }
                            }
                            else
                            {
                                // A non-bit output fills the fourth slot and advances exo16Index
                                // with the same rounding as the inputs.
                                addressItems.Add(new AddressItem(Guid, SlotNum + ("_") + DisplayName, output.Text, null, null, null, exo16Index));
                                exo16Index += (uint)(EnumTypeHelper.GetLength(output.DataType) / 2 + EnumTypeHelper.GetLength(output.DataType) % 2);
                            }
                        }
                    }
                    

                    // The board list is replaced here, before the module loop, so modules append
                    // after the board's own entries. Assigning it after the loop would discard
                    // what the modules added.
                    this.AddressItems = addressItems;
                }
                // Modules are visited in collection order and continue from the counters the board
                // left. Reordering Modules therefore renumbers every later module and submodule.
                foreach (var item in Modules)
                {
                    // The module list is cleared even for an empty module, so a module whose ID
                    // equals EmptyModuleId ends with no entries.
                    item.AddressItems.Clear();

                    // A module with EmptyModuleId is skipped together with all its submodules and
                    // takes no addresses.
                    if (item.ModuleID != EmptyModuleId)
                    {
                        ObservableCollection<AddressItem> addressItems = new ObservableCollection<AddressItem>();

                        // A module without IoData keeps the cleared list. Its submodules are still
                        // processed below, and their entries are appended to that list.
                        if (item.VirtualSubmoduleItem?.IoData != null)
                        {
                            if (item.VirtualSubmoduleItem.IoData.Input != null)
                            {
                                foreach (var input in item.VirtualSubmoduleItem.IoData.Input)
                                {
                                    if (input.InBit)
                                    {

                                        // The bit loop differs from the board's only in how it
                                        // handles an item with no named bits.
                                        for (int i = 0; i < input.DataItemDatalength * 8; i++)
                                        {
                                            // Unlike the board loop, a module item with no named
                                            // bits produces exactly one entry at the starting bit
                                            // index, using the item's Text.
                                            if (input.BitDataItem.Count == 0)
                                            {
                                                addressItems.Add(new AddressItem(Guid, item.SlotNum + ("_") + item.DisplayName, input.Text, exiBITIndex, null, null, null));
                                                // The counter then jumps by the item's full bit
                                                // width and the break ends the loop, giving the same
                                                // advance as stepping through every bit. For a
                                                // length of 1 starting at 8, the entry gets 8 and
                                                // the counter moves to 16.
                                                exiBITIndex += (uint)(input.DataItemDatalength * 8);
                                                break;
                                            }
                                            else
                                            {
                                                // With named bits the behaviour matches the board
                                                // loop: each named bit gets an entry, and each
                                                // unnamed one only consumes an index.
                                                if (i < input.BitDataItem.Count)
                                                {
                                                    addressItems.Add(new AddressItem(Guid, item.SlotNum + ("_") + item.DisplayName, input.BitDataItem[i].Text, exiBITIndex++, null, null, null));
                                                }
                                                else
                                                {
                                                    exiBITIndex++;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Module non-bit inputs share exi16Index with the board,
                                        // so the first module word follows the board's last one.
                                        addressItems.Add(new AddressItem(Guid, item.SlotNum + ("_") + item.DisplayName, input.Text, null, exi16Index, null, null));
                                        exi16Index += (uint)(EnumTypeHelper.GetLength(input.DataType) / 2 + EnumTypeHelper.GetLength(input.DataType) % 2);
                                    }
                                }
                            }


                            if (item.VirtualSubmoduleItem.IoData.Output != null)
                            {
                                // Module outputs continue the board's output counters, independent
                                // of how many inputs the module has.
                                foreach (var output in item.VirtualSubmoduleItem.IoData.Output)
                                {
                                    if (output.InBit)
                                    {
                                        for (int i = 0; i < output.DataItemDatalength * 8; i++)
                                        {
                                            // An output item with no named bits gets a single
                                            // entry in the output-bit slot and reserves the item's
                                            // full width, as the inputs do.
                                            if (output.BitDataItem.Count == 0)
                                            {
                                                addressItems.Add(new AddressItem(Guid, item.SlotNum + ("_") + item.DisplayName, output.Text, null, null, exoBITIndex, null));
                                                exoBITIndex += (uint)(output.DataItemDatalength * 8);
                                                break;
                                            }
                                            else
                                            {
                                                if (i < output.BitDataItem.Count)
                                                {
                                                    addressItems.Add(new AddressItem(Guid, item.SlotNum + ("_") + item.DisplayName, output.BitDataItem[i].Text, null, null, exoBITIndex++, null));
                                                }
                                                else
                                                {
                                                    exoBITIndex++;
                                                }
                                            }

                                        }
                                    }
                                    else
                                    {
                                        // Non-bit module outputs go in the fourth slot with the
                                        // same rounded-half advance.
                                        addressItems.Add(new AddressItem(Guid, item.SlotNum + ("_") + item.DisplayName, output.Text, null, null, null, exo16Index));
                                        exo16Index += (uint)(EnumTypeHelper.GetLength(output.DataType) / 2 + EnumTypeHelper.GetLength(output.DataType) % 2);
                                    }
                                }
                            }


                            // The module's own entries are installed and then appended to the
                            // board list after the board's and the previous modules' entries. Both
                            // lists hold the same AddressItem instances, so there are no separate
                            // copies.
                            item.AddressItems = addressItems;
                            foreach (var add in addressItems)
                            {
                                this.AddressItems.Add(add);
                            }
                        }
                        // Submodules come right after their module, so their addresses follow the
                        // module's own inputs and outputs and come before the next module's.
                        foreach (var item1 in item.SubModules)
                        {
                            ObservableCollection<AddressItem> addressItems1 = new ObservableCollection<AddressItem>();
                            // A submodule whose IoData is null adds nothing and consumes no
                            // addresses.
                            if (item1.VirtualSubmoduleItem?.IoData != null)
                            {
                                if (item1.VirtualSubmoduleItem.IoData.Input != null)
                                {
                                    foreach (var input in item1.VirtualSubmoduleItem.IoData.Input)
                                    {
                                        if (input.InBit)
                                        {
                                            for (int i = 0; i < input.DataItemDatalength * 8; i++)
                                            {
                                                if (input.BitDataItem.Count == 0)
                                                {
                                                    // Submodule entries are named by joining module
                                                    // slot, module DisplayName, submodule slot and
                                                    // submodule DisplayName with underscores. For
                                                    // example, submodule 1 named Y under module 2 named
                                                    // X gives 2_X_1_Y.
                                                    addressItems1.Add(new AddressItem(Guid, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, input.Text, exiBITIndex, null, null, null));
                                                    exiBITIndex += (uint)(input.DataItemDatalength * 8);
                                                    break;
                                                }
                                                else
                                                {
                                                    if (i < input.BitDataItem.Count)
                                                    {
                                                        addressItems1.Add(new AddressItem(Guid, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, input.BitDataItem[i].Text, exiBITIndex++, null, null, null));
                                                    }
                                                    else
                                                    {
                                                        // An unnamed submodule bit still consumes an input
                                                        // bit index, as at module level.
                                                        exiBITIndex++;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Non-bit submodule inputs continue exi16Index from
                                            // the parent module.
                                            addressItems1.Add(new AddressItem(Guid, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, input.Text, null, exi16Index, null, null));
                                            exi16Index += (uint)(EnumTypeHelper.GetLength(input.DataType) / 2 + EnumTypeHelper.GetLength(input.DataType) % 2);
                                        }
                                    }
                                }
                                if (item1.VirtualSubmoduleItem.IoData.Output != null)
                                {
                                    foreach (var output in item1.VirtualSubmoduleItem.IoData.Output)
                                    {
                                        if (output.InBit)
                                        {
                                            for (int i = 0; i < output.DataItemDatalength * 8; i++)
                                            {
                                                if (output.BitDataItem.Count == 0)
                                                {
                                                    // An output with no named bits reserves its full bit
                                                    // width in one step, here for a submodule.
                                                    addressItems1.Add(new AddressItem(Guid, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, output.Text, null, null, exoBITIndex, null));
                                                    exoBITIndex += (uint)(output.DataItemDatalength * 8);
                                                    break;
                                                }
                                                else
                                                {
                                                    if (i < output.BitDataItem.Count)
                                                    {
                                                        addressItems1.Add(new AddressItem(Guid, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, output.BitDataItem[i].Text, null, null, exoBITIndex++, null));
                                                    }
                                                    else
                                                    {
                                                        exoBITIndex++;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Non-bit submodule outputs continue exo16Index from
                                            // the parent module.
                                            addressItems1.Add(new AddressItem(Guid, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, output.Text, null, null, null, exo16Index));
                                            exo16Index += (uint)(EnumTypeHelper.GetLength(output.DataType) / 2 + EnumTypeHelper.GetLength(output.DataType) % 2);
                                        }
                                    }
                                }
                                // The submodule keeps only its own entries.
                                item1.AddressItems = addressItems1;
                                foreach (var add in addressItems1)
                                {
                                    AddressItems.Add(add);
                                    // Each submodule entry also goes to the board list and to the
                                    // parent module's list. A module's list therefore ends with
                                    // its submodules' entries after its own.
                                    item.AddressItems.Add(add);
                                }
                            }
                        }
                    }
                }
            }
            else if (Protocol?.ToLower() == ("e3主站") | Protocol?.ToLower() == ("e3从站") | Protocol?.ToLower() == ("e2ma") | Protocol?.ToLower() == ("e2mb") | Protocol?.ToLower() == ("e1ma"))
            {
                // Byte-offset scheme: each entry carries 0 where the gateway scheme passes the
                // Guid. An input or output byte offset goes in the fourth or fifth argument with
                // the other null, followed by a size text and a bit number.
                if (VirtualSubmoduleItem?.IoData != null)
                {
                    ObservableCollection<AddressItem> addressItems = new ObservableCollection<AddressItem>();
                    // Inputs are numbered by inIndex, which keeps growing across the board, every
                    // module and every submodule.
                    if (VirtualSubmoduleItem.IoData.Input != null)
                    {
                        foreach (var input in VirtualSubmoduleItem.IoData.Input)
                        {
                            if (input.InBit)
                            {
                                for (int i = 0; i < input.DataItemDatalength * 8; i++)
                                {
                                    // A bit-mapped item with no named bits becomes a single entry
                                    // at its starting offset.
                                    if (input.BitDataItem.Count == 0)
                                    {
                                        // The entry's size text is the length as a string and its
                                        // bit number is 0. The break ends the loop, and the offset
                                        // is advanced after the loop like any other item.
                                        addressItems.Add(new AddressItem(0, (SlotNum.ToString() + ("_") + DisplayName), input.Text, inIndex, null, input.DataItemDatalength.ToString(), 0));
                                        break;
                                    }
                                    else
                                    {
                                        if (i < input.BitDataItem.Count)
                                        {
                                            // A named bit is placed by byte offset plus bit
                                            // position, and its size text is "bit". With inIndex
                                            // at 4 and i = 10, the offset is 4 + 10 / 8 = 5 and
                                            // the bit is 10 % 8 = 2. Bits past the named list get
                                            // no entry.
                                            addressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, input.BitDataItem[i].Text, inIndex + (uint)i / 8, null, "bit", (uint)((i) % 8)));

                                        }
                                    }
                                }
                                // inIndex moves once per item, by DataItemDatalength, however many
                                // bits were listed, because the bit loop works relative to a fixed
                                // start.
                                inIndex += (uint)(input.DataItemDatalength);
                            }
                            else
                            {
                                // A whole item takes one entry at the current offset with its
                                // length as text, then moves the offset by that length. A 2-byte
                                // item at offset 6 leaves the next item at 8.
                                addressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, input.Text, inIndex, null, input.DataItemDatalength.ToString(), 0));
                                inIndex += (uint)(input.DataItemDatalength);
                            }
                        }
                    }
                        
                    
                    // Outputs use outIndex, which starts at 0 independently of inIndex.
                    if (VirtualSubmoduleItem.IoData.Output != null)
                    {
                        foreach (var output in VirtualSubmoduleItem.IoData.Output)
                        {
                            if (output.InBit)
                            {
                                for (int i = 0; i < output.DataItemDatalength * 8; i++)
                                {
                                    if (output.BitDataItem.Count == 0)
                                    {
                                        // The output offset sits in the fifth argument, with the
                                        // fourth null.
                                        addressItems.Add(new AddressItem(0, (SlotNum.ToString() + ("_") + DisplayName), output.Text, null, outIndex, output.DataItemDatalength.ToString(), 0));
                                        break;
                                    }
                                    else
                                    {
                                        if (i < output.BitDataItem.Count)
                                        {
                                            // Named output bits use the same offset + i / 8 and
                                            // bit i % 8 arithmetic, relative to outIndex.
                                            addressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, output.BitDataItem[i].Text, null, outIndex + (uint)i / 8, "bit", (uint)((i) % 8)));

                                        }
                                    }
                                }

                                // This is the same per-item advance as for the inputs.
                                outIndex += (uint)(output.DataItemDatalength);
                            }
                            else
                            {
                                // A whole output takes one entry at outIndex with its length as
                                // text.
                                addressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, output.Text, null, outIndex, output.DataItemDatalength.ToString(), 0));
                                outIndex += (uint)(output.DataItemDatalength);
                            }
                        }
                    }
                        
                    // The board list is assigned before the module loop so that module entries
                    // append after the board's.
                    this.AddressItems = addressItems;
                }
                // The module and submodule walk mirrors the gateway branch, with byte offsets in
                // place of the gateway counters. Each module continues from the offsets the board
                // left.
                foreach (var item in Modules)
                {
                    item.AddressItems.Clear();
                    // An empty module has its list cleared and takes no offsets.
                    if (item.ModuleID != EmptyModuleId)
                    {
                        ObservableCollection<AddressItem> addressItems = new ObservableCollection<AddressItem>();

                        if (item.VirtualSubmoduleItem?.IoData != null)
                        {
                            if (item.VirtualSubmoduleItem.IoData.Input != null)
                            {
                                foreach (var input in item.VirtualSubmoduleItem.IoData.Input)
                                {
                                    if (input.InBit)
                                    {

                                        for (int i = 0; i < input.DataItemDatalength * 8; i++)
                                        {
                                            if (input.BitDataItem.Count == 0)
                                            {
                                                // A module item without named bits gets a single
                                                // entry with its length text, as at board level.
                                                addressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, input.Text, inIndex, null, input.DataItemDatalength.ToString(), 0));
                                                break;
                                            }
                                            else
                                            {
                                                if (i < input.BitDataItem.Count)
                                                {
                                                    // Named module bits use the same offset plus i / 8
                                                    // and bit i % 8 arithmetic.
                                                    addressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, input.BitDataItem[i].Text, inIndex + (uint)i / 8, null, "bit", (uint)((i) % 8)));

                                                }
                                            }
                                        }
                                        // The per-item advance happens after the loop, so the
                                        // offset moves the same whether or not the bit loop broke
                                        // early.
                                        inIndex += (uint)(input.DataItemDatalength);
                                    }
                                    else
                                    {
                                        // A whole module input takes one entry at inIndex and
                                        // advances it by its length.
                                        addressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, input.Text, inIndex, null, input.DataItemDatalength.ToString(), 0));
                                        inIndex += (uint)(input.DataItemDatalength);
                                    }
                                }
                            }


                            if (item.VirtualSubmoduleItem.IoData.Output != null)
                            {
                                foreach (var output in item.VirtualSubmoduleItem.IoData.Output)
                                {
                                    if (output.InBit)
                                    {
                                        for (int i = 0; i < output.DataItemDatalength * 8; i++)
                                        {
                                            if (output.BitDataItem.Count == 0)
                                            {
                                                // A module output with no named bits gives one entry
                                                // at outIndex with its length text.
                                                addressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, output.Text, null, outIndex, output.DataItemDatalength.ToString(), 0));
                                                break;
                                            }
                                            else
                                            {
                                                if (i < output.BitDataItem.Count)
                                                {
                                                    addressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, output.BitDataItem[i].Text, null, outIndex + (uint)i / 8, "bit", (uint)((i) % 8)));

                                                }
                                            }
                                        }

                                        outIndex += (uint)(output.DataItemDatalength);
                                    }
                                    else
                                    {
                                        // A whole module output takes one entry at outIndex and
                                        // advances it by its length.
                                        addressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, output.Text, null, outIndex, output.DataItemDatalength.ToString(), 0));
                                        outIndex += (uint)(output.DataItemDatalength);
                                    }
                                }
                            }


                            // The module's list is installed and its entries copied into the board
                            // list. Submodule entries will be appended to both.
                            item.AddressItems = addressItems;
                            foreach (var add in addressItems)
                            {
                                AddressItems.Add(add);
                            }
                        }
                        // Each submodule continues from the offsets left after its parent's inputs
                        // and outputs.
                        foreach (var item1 in item.SubModules)
                        {
                            ObservableCollection<AddressItem> addressItems1 = new ObservableCollection<AddressItem>();
                            if (item1.VirtualSubmoduleItem?.IoData != null)
                            {
                                if (item1.VirtualSubmoduleItem.IoData.Input != null)
                                {
                                    foreach (var input in item1.VirtualSubmoduleItem.IoData.Input)
                                    {
                                        if (input.InBit)
                                        {
                                            for (int i = 0; i < input.DataItemDatalength * 8; i++)
                                            {
                                                if (input.BitDataItem.Count == 0)
                                                {
                                                    // Submodule entries use the composite
                                                    // module_submodule name built from both slot numbers
                                                    // and display names.
                                                    addressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, input.Text, inIndex, null, input.DataItemDatalength.ToString(), 0));
                                                    break;
                                                }
                                                else
                                                {
                                                    if (i < input.BitDataItem.Count)
                                                    {
                                                        // Named submodule bits are placed by inIndex + i / 8
                                                        // and bit i % 8, like module bits.
                                                        addressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, input.BitDataItem[i].Text, inIndex + (uint)i / 8, null, "bit", (uint)((i) % 8)));

                                                    }
                                                }
                                            }
                                            inIndex += (uint)(input.DataItemDatalength);
                                        }
                                        else
                                        {
                                            // A whole submodule input takes one entry at inIndex
                                            // and advances it by its length.
                                            addressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, input.Text, inIndex, null, input.DataItemDatalength.ToString(), 0));
                                            inIndex += (uint)(input.DataItemDatalength);
                                        }
                                    }
                                }
                                if (item1.VirtualSubmoduleItem.IoData.Output != null)
                                {
                                    foreach (var output in item1.VirtualSubmoduleItem.IoData.Output)
                                    {
                                        if (output.InBit)
                                        {
                                            for (int i = 0; i < output.DataItemDatalength * 8; i++)
                                            {
                                                if (output.BitDataItem.Count == 0)
                                                {
                                                    // A submodule output with no named bits gives one
                                                    // entry at outIndex with its length text.
                                                    addressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, output.Text, null, outIndex, output.DataItemDatalength.ToString(), 0));
                                                    break;
                                                }
                                                else
                                                {
                                                    if (i < output.BitDataItem.Count)
                                                    {
                                                        addressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, output.BitDataItem[i].Text, null, outIndex + (uint)i / 8, "bit", (uint)((i) % 8)));

                                                    }
                                                }
                                            }
                                            outIndex += (uint)(output.DataItemDatalength);
                                        }
                                        else
                                        {
                                            // A whole submodule output takes one entry at outIndex
                                            // and advances it by its length.
                                            addressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, output.Text, null, outIndex, output.DataItemDatalength.ToString(), 0));
                                            outIndex += (uint)(output.DataItemDatalength);
                                        }
                                    }
                                }
                                // The submodule list holds only its own entries.
                                item1.AddressItems = addressItems1;
                                foreach (var add in addressItems1)
                                {
                                    AddressItems.Add(add);
                                    // Each submodule entry also lands in the board list and in the
                                    // parent module's list.
                                    item.AddressItems.Add(add);
                                }
                            }
                        }
                    }
                }
            }
            else if (Protocol?.ToLower() == ("codesys从站") || Protocol?.ToLower() == ("ethernetip"))
            {
                if (VirtualSubmoduleItem?.IoData != null)
                {
                    ObservableCollection<AddressItem> normalAddressItems = new ObservableCollection<AddressItem>();
                    // Every addition to the normal list is paired with the same addition to this
                    // list, so the EDS list holds all normal entries plus any EDS-only ones.
                    ObservableCollection<AddressItem> edsAddressItems = new ObservableCollection<AddressItem>();
                    if (VirtualSubmoduleItem.IoData.Input != null)
                    {
                        foreach (var input in VirtualSubmoduleItem.IoData.Input)
                        {
                            // Bit-mapped inputs are tagged by byte through exiIndex. Other inputs
                            // are numbered per item by the word, dword or lint counter.
                            if (input.InBit)
                            {
                                for (int i = 0; i < input.DataItemDatalength * 8; i++)
                                {
                                    // A bool input without named bits gives one entry tagged with
                                    // the item's starting byte, kind "bit" and bit 0, since i is 0
                                    // on the first pass. With exiIndex at 3 the tag is I03.
                                    if (input.BitDataItem.Count == 0)
                                    {
                                        // 0xFE is the highest starting index accepted. At or below
                                        // it, the entry goes to both lists.
                                        if (exiIndex <= 0xFE)
                                        {
                                            normalAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + input.EDSText, input.Text, eds_io_bool_address_el_e3_prefix, "I" + exiIndex.ToString("X2"), "bit", (uint)(i % 8)));
                                            edsAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + input.EDSText, input.Text, eds_io_bool_address_el_e3_prefix, "I" + exiIndex.ToString("X2"), "bit", (uint)(i % 8)));
                                        }
                                        else
                                        {
                                            // Past 0xFE, the entry is still written, but to the
                                            // EDS list alone.
                                            edsAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + input.EDSText, input.Text, eds_io_bool_address_el_e3_prefix, "I" + exiIndex.ToString("X2"), "bit", (uint)(i % 8)));
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        // Each named bit gets an entry. At board level, input bits
                                        // past the named list add nothing.
                                        if (i < input.BitDataItem.Count)
                                        {
                                            if (exiIndex <= 0xFE)
                                            {
                                                // Bit i lands in byte exiIndex + i / 8. With
                                                // exiIndex at 1 and i = 9, the tag is I02 and the
                                                // bit number is 1.
                                                normalAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + input.EDSText, input.BitDataItem[i].Text, eds_io_bool_address_el_e3_prefix, "I" + (exiIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                edsAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + input.EDSText, input.BitDataItem[i].Text, eds_io_bool_address_el_e3_prefix, "I" + (exiIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));

                                            }
                                            else
                                            {
                                                // Past the limit, the first named bit writes one
                                                // EDS-only entry with the item's Text, and the break
                                                // ends the item.
                                                edsAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + input.EDSText, input.Text, eds_io_bool_address_el_e3_prefix, "I" + (exiIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                break;
                                            }
                                        }
                                    }
                                }
                                // The bool counter advances by DataItemDatalength outside the
                                // limit check. It keeps growing past 0xFE, so every later bool
                                // input also takes the over-limit paths.
                                exiIndex += (uint)(input.DataItemDatalength);
                            }
                            else
                            {
                                // Non-bit items are routed by DataItemDatalength: 2 to the word
                                // pair, 4 to dword and 8 to lint. Any other length produces no
                                // entry and moves no counter.
                                if (input.DataItemDatalength == 2)
                                {
                                    // The word counter steps by one per item rather than by size,
                                    // and the step sits inside the limit check. Once the counter
                                    // reaches 0xFF, later length-2 inputs get no entry in either
                                    // list and the counter stays at 0xFF.
                                    if (exiWordIndex <= 0xFE)
                                    {
                                        normalAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + input.EDSText, input.Text, eds_io_word_address_el_e3_prefix, "I" + exiWordIndex.ToString("X2"), "i", 0));
                                        edsAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + input.EDSText, input.Text, eds_io_word_address_el_e3_prefix, "I" + exiWordIndex.ToString("X2"), "i", 0));
                                        exiWordIndex++;
                                    }
                                }
                                else if (input.DataItemDatalength == 4)
                                {
                                    // Length-4 items use the dword prefix and their own counter,
                                    // with the same one-per-item step and limit.
                                    if (exi32Index <= 0xFE)
                                    {
                                        normalAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + input.EDSText, input.Text, eds_io_dword_address_el_e3_prefix, "I" + exi32Index.ToString("X2"), "i", 0));
                                        edsAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + input.EDSText, input.Text, eds_io_dword_address_el_e3_prefix, "I" + exi32Index.ToString("X2"), "i", 0));
                                        exi32Index++;
                                    }
                                }
                                else if (input.DataItemDatalength == 8)
                                {
                                    // Length-8 items use the lint prefix and counter in the same
                                    // way.
                                    if (exi64Index <= 0xFE)
                                    {
                                        normalAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + input.EDSText, input.Text, eds_io_lint_address_el_e3_prefix, "I" + exi64Index.ToString("X2"), "i", 0));
                                        edsAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + input.EDSText, input.Text, eds_io_lint_address_el_e3_prefix, "I" + exi64Index.ToString("X2"), "i", 0));
                                        exi64Index++;
                                    }
                                }
                            }
                        }
                    }
                    
                    // Outputs use Q tags, the output prefixes and their own counters starting at
                    // 1, so output numbering does not depend on the inputs.
                    if (VirtualSubmoduleItem.IoData.Output != null)
                    {
                        foreach (var output in VirtualSubmoduleItem.IoData.Output)
                        {
                            if (output.InBit)
                            {
                                for (int i = 0; i < output.DataItemDatalength * 8; i++)
                                {
                                    // A bool output with no named bits gets one entry at its
                                    // starting byte, kind "bit" and bit 0.
                                    if (output.BitDataItem.Count == 0)
                                    {
                                        // Past 0xFE, a board output without named bits produces no
                                        // entry in either list, though the break still ends the
                                        // item.
                                        if (exoIndex <= 0xFE)
                                        {
                                            // Board-level output bits use the output bit prefix as
                                            // it is, like the module and submodule outputs further
                                            // down.
                                            normalAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + output.EDSText, output.Text, eds_io_bool_address_pd_e3_prefix, "Q" + exoIndex.ToString("X2"), "bit", (uint)(i % 8)));
                                            edsAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + output.EDSText, output.Text, eds_io_bool_address_pd_e3_prefix, "Q" + exoIndex.ToString("X2"), "bit", (uint)(i % 8)));
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        // Board output named bits go to both lists while under the
                                        // limit. Once over it, the break leaves the item with no
                                        // entries.
                                        if (i < output.BitDataItem.Count)
                                        {
                                            if (exoIndex <= 0xFE)
                                            {
                                                normalAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + output.EDSText, output.BitDataItem[i].Text, eds_io_bool_address_pd_e3_prefix, "Q" + (exoIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                edsAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + output.EDSText, output.BitDataItem[i].Text, eds_io_bool_address_pd_e3_prefix, "Q" + (exoIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // Each output bit past the named list gets an EDS-only
                                            // entry with the item's Text, tagged by its own byte
                                            // and bit. With exoIndex at 1, a length of 1 and 3
                                            // named bits, bits 3 to 7 give five EDS-only Q01
                                            // entries numbered 3 to 7.
                                            edsAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + output.EDSText, output.Text, eds_io_bool_address_pd_e3_prefix, "Q" + (exoIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                        }
                                    }
                                }
                                // exoIndex is advanced outside the limit check, like exiIndex, so
                                // it keeps counting bytes past 0xFE.
                                exoIndex += (uint)(output.DataItemDatalength);
                            }
                            else
                            {
                                // Non-bit outputs use the same 2, 4 or 8 dispatch with the output
                                // counters, and any other length is skipped.
                                if (output.DataItemDatalength == 2)
                                {
                                    // As with inputs, a full output word counter stops at 0xFF and
                                    // further length-2 outputs get no entries.
                                    if (exoWordIndex <= 0xFE)
                                    {
                                        normalAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + output.EDSText, output.Text, eds_io_word_address_pd_e3_prefix, "Q" + exoWordIndex.ToString("X2"), "i", 0));
                                        edsAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + output.EDSText, output.Text, eds_io_word_address_pd_e3_prefix, "Q" + exoWordIndex.ToString("X2"), "i", 0));
                                        exoWordIndex++;
                                    }
                                }
                                else if (output.DataItemDatalength == 4)
                                {
                                    if (exo32Index <= 0xFE)
                                    {
                                        normalAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + output.EDSText, output.Text, eds_io_dword_address_pd_e3_prefix, "Q" + exo32Index.ToString("X2"), "i", 0));
                                        edsAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + output.EDSText, output.Text, eds_io_dword_address_pd_e3_prefix, "Q" + exo32Index.ToString("X2"), "i", 0));
                                        exo32Index++;
                                    }
                                }
                                else if (output.DataItemDatalength == 8)
                                {
                                    if (exo64Index <= 0xFE)
                                    {
                                        normalAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + output.EDSText, output.Text, eds_io_lint_address_pd_e3_prefix, "Q" + exo64Index.ToString("X2"), "i", 0));
                                        edsAddressItems.Add(new AddressItem(0, SlotNum + ("_") + DisplayName, SlotNum + ("_") + EnglishName + ("_") + output.EDSText, output.Text, eds_io_lint_address_pd_e3_prefix, "Q" + exo64Index.ToString("X2"), "i", 0));
                                        exo64Index++;
                                    }
                                }
                            }
                        }
                    }

                    
                    // Both board lists are replaced before the module loop, so module entries
                    // append after the board's in each list.
                    AddressItems = normalAddressItems;
                    EDSAddressItems = edsAddressItems;
                }

                // Modules share every EDS counter with the board, so their tags continue from the
                // board's last ones.
                foreach (var item in Modules)
                {
                    // Both module lists are cleared here. The EDS list is also replaced
                    // below when the module has IoData.
                    item.AddressItems.Clear();
                    item.EDSAddressItems?.Clear();
                    // An empty module consumes no tags, and its submodules are not visited.
                    if (item.ModuleID != EmptyModuleId)
                    {
                        ObservableCollection<AddressItem> normalAddressItems = new ObservableCollection<AddressItem>();
                        ObservableCollection<AddressItem> edsAddressItems = new ObservableCollection<AddressItem>();
                        // The module's lists are built fresh and installed only when the module
                        // has IoData.
                        if (item.VirtualSubmoduleItem?.IoData != null)
                        {
                            if (item.VirtualSubmoduleItem.IoData.Input != null)
                            {
                                foreach (var input in item.VirtualSubmoduleItem.IoData.Input)
                                {
                                    if (input.InBit)
                                    {
                                        // This bit loop follows the board's, with the differences
                                        // noted at each branch below.
                                        for (int i = 0; i < input.DataItemDatalength * 8; i++)
                                        {
                                            if (input.BitDataItem.Count == 0)
                                            {
                                                // Past 0xFE, a module bool input without named bits
                                                // adds nothing to either list.
                                                if (exiIndex <= 0xFE)
                                                {
                                                    // For module inputs with no named bits, the tag uses
                                                    // the hex ToString("X2"), so exiIndex 10 gives
                                                    // "I0A". The kind is "i" rather than "bit".
                                                    normalAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + input.EDSText, input.Text, eds_io_bool_address_el_e3_prefix, "I" + exiIndex.ToString("X2"), "i", (uint)(i % 8)));
                                                    edsAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + input.EDSText, input.Text, eds_io_bool_address_el_e3_prefix, "I" + exiIndex.ToString("X2"), "i", (uint)(i % 8)));
                                                }
                                                break;
                                            }
                                            else
                                            {
                                                // Named bits follow the board's byte and bit
                                                // arithmetic while under the limit.
                                                if (i < input.BitDataItem.Count)
                                                {
                                                    // Over the limit, a named module bit ends the item
                                                    // with no entry. Under it, the entry goes to both
                                                    // lists.
                                                    if (exiIndex <= 0xFE)
                                                    {
                                                        normalAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + input.EDSText, input.BitDataItem[i].Text, eds_io_bool_address_el_e3_prefix, "I" + (exiIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                        edsAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + input.EDSText, input.BitDataItem[i].Text, eds_io_bool_address_el_e3_prefix, "I" + (exiIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));

                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    // Each module input bit past the named list adds an
                                                    // EDS-only entry with the item's Text, as board
                                                    // outputs do.
                                                    edsAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + input.EDSText, input.Text, eds_io_bool_address_el_e3_prefix, "I" + (exiIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                }
                                            }
                                        }
                                        // exiIndex grows by the item's byte count whether or not
                                        // any entries were written.
                                        exiIndex += (uint)(input.DataItemDatalength);
                                    }
                                    else
                                    {
                                        // This is the same length dispatch as at board level, and
                                        // module words continue the board's word counter.
                                        if (input.DataItemDatalength == 2)
                                        {
                                            if (exiWordIndex <= 0xFE)
                                            {
                                                // The word tag uses exiWordIndex in hex, so a word
                                                // following board words I01 and I02 becomes I03.
                                                normalAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + input.EDSText, input.Text, eds_io_word_address_el_e3_prefix, "I" + exiWordIndex.ToString("X2"), "i", 0));
                                                edsAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + input.EDSText, input.Text, eds_io_word_address_el_e3_prefix, "I" + exiWordIndex.ToString("X2"), "i", 0));
                                                exiWordIndex++;
                                            }
                                        }
                                        else if (input.DataItemDatalength == 4)
                                        {
                                            if (exi32Index <= 0xFE)
                                            {

                                                // Length-4 module inputs continue exi32Index from
                                                // the board.
                                                normalAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + input.EDSText, input.Text, eds_io_dword_address_el_e3_prefix, "I" + exi32Index.ToString("X2"), "i", 0));
                                                edsAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + input.EDSText, input.Text, eds_io_dword_address_el_e3_prefix, "I" + exi32Index.ToString("X2"), "i", 0));
                                                exi32Index++;
                                            }
                                        }
                                        else if (input.DataItemDatalength == 8)
                                        {
                                            if (exi64Index <= 0xFE)
                                            {
                                                // Length-8 module inputs continue exi64Index from
                                                // the board.
                                                normalAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + input.EDSText, input.Text, eds_io_lint_address_el_e3_prefix, "I" + exi64Index.ToString("X2"), "i", 0));
                                                edsAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + input.EDSText, input.Text, eds_io_lint_address_el_e3_prefix, "I" + exi64Index.ToString("X2"), "i", 0));
                                                exi64Index++;
                                            }
                                        }
                                    }
                                }
                            }
                            // Module outputs continue the board's output counters.
                            if (item.VirtualSubmoduleItem.IoData.Output != null)
                            {
                                foreach (var output in item.VirtualSubmoduleItem.IoData.Output)
                                {
                                    if (output.InBit)
                                    {
                                        for (int i = 0; i < output.DataItemDatalength * 8; i++)
                                        {
                                            if (output.BitDataItem.Count == 0)
                                            {
                                                if (exoIndex <= 0xFE)
                                                {
                                                    // Module outputs with no named bits also use the
                                                    // hex tag and the "i" kind.
                                                    normalAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + output.EDSText, output.Text, eds_io_bool_address_pd_e3_prefix, "Q" + exoIndex.ToString("X2"), "i", (uint)(i % 8)));
                                                    edsAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + output.EDSText, output.Text, eds_io_bool_address_pd_e3_prefix, "Q" + exoIndex.ToString("X2"), "i", (uint)(i % 8)));
                                                }
                                                break;
                                            }
                                            else
                                            {
                                                // Named module output bits go to both lists while
                                                // exoIndex is within the limit.
                                                if (i < output.BitDataItem.Count)
                                                {
                                                    // Over the limit, the break leaves the output item
                                                    // with no entries.
                                                    if (exoIndex <= 0xFE)
                                                    {
                                                        normalAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + output.EDSText, output.BitDataItem[i].Text, eds_io_bool_address_pd_e3_prefix, "Q" + (exoIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                        edsAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + output.EDSText, output.BitDataItem[i].Text, eds_io_bool_address_pd_e3_prefix, "Q" + (exoIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    // Each module output bit past the named list adds an
                                                    // EDS-only entry with the item's Text.
                                                    edsAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + output.EDSText, output.Text, eds_io_bool_address_pd_e3_prefix, "Q" + (exoIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                }
                                            }
                                        }
                                        // exoIndex advances by the item's bytes regardless of the
                                        // limit.
                                        exoIndex += (uint)(output.DataItemDatalength);
                                    }
                                    else
                                    {
                                        // Module non-bit outputs share the board's word, dword and
                                        // lint output counters.
                                        if (output.DataItemDatalength == 2)
                                        {
                                            if (exoWordIndex <= 0xFE)
                                            {
                                                normalAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + output.EDSText, output.Text, eds_io_word_address_pd_e3_prefix, "Q" + exoWordIndex.ToString("X2"), "i", 0));
                                                edsAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + output.EDSText, output.Text, eds_io_word_address_pd_e3_prefix, "Q" + exoWordIndex.ToString("X2"), "i", 0));
                                                exoWordIndex++;
                                            }
                                        }
                                        else if (output.DataItemDatalength == 4)
                                        {
                                            if (exo32Index <= 0xFE)
                                            {
                                                normalAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + output.EDSText, output.Text, eds_io_dword_address_pd_e3_prefix, "Q" + exo32Index.ToString("X2"), "i", 0));
                                                edsAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + output.EDSText, output.Text, eds_io_dword_address_pd_e3_prefix, "Q" + exo32Index.ToString("X2"), "i", 0));
                                                exo32Index++;
                                            }
                                        }
                                        else if (output.DataItemDatalength == 8)
                                        {
                                            if (exo64Index <= 0xFE)
                                            {
                                                normalAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + output.EDSText, output.Text, eds_io_lint_address_pd_e3_prefix, "Q" + exo64Index.ToString("X2"), "i", 0));
                                                edsAddressItems.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + output.EDSText, output.Text, eds_io_lint_address_pd_e3_prefix, "Q" + exo64Index.ToString("X2"), "i", 0));
                                                exo64Index++;
                                            }
                                        }
                                    }
                                }
                            }
                            // The module's normal list is installed; the copy loops below add its
                            // entries to the board lists.
                            item.AddressItems = normalAddressItems;
                            // Assigning a new EDS list replaces the one cleared at the top of the
                            // loop, so submodule entries appended below land in this new
                            // collection.
                            item.EDSAddressItems = edsAddressItems;
                            // The module's normal entries join AddressItems after the board's and
                            // the previous modules' entries.
                            foreach (var add in normalAddressItems)
                            {
                                AddressItems.Add(add);
                            }
                            // The module's EDS entries, including EDS-only ones, join
                            // EDSAddressItems in the same order.
                            foreach (var add in edsAddressItems)
                            {
                                EDSAddressItems.Add(add);
                            }
                        }
                        // Submodules continue every counter from their parent module, whether or
                        // not the parent had IoData.
                        foreach (var item1 in item.SubModules)
                        {
                            // Each submodule gets its own pair of lists, filled only when its
                            // IoData is present.
                            ObservableCollection<AddressItem> normalAddressItems1 = new ObservableCollection<AddressItem>();
                            ObservableCollection<AddressItem> edsAddressItems1 = new ObservableCollection<AddressItem>();
                            if (item1.VirtualSubmoduleItem?.IoData != null)
                            {
                                if (item1.VirtualSubmoduleItem.IoData.Input != null)
                                {
                                    foreach (var input in item1.VirtualSubmoduleItem.IoData.Input)
                                    {
                                        if (input.InBit)
                                        {
                                            for (int i = 0; i < input.DataItemDatalength * 8; i++)
                                            {
                                                if (input.BitDataItem.Count == 0)
                                                {
                                                    if (exiIndex <= 0xFE)
                                                    {
                                                        // Submodule entries use composite names. The display
                                                        // path joins module slot and DisplayName with
                                                        // submodule slot and DisplayName. The English name
                                                        // joins module slot and EnglishName, submodule slot
                                                        // and EnglishName, and EDSText.
                                                        normalAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + input.EDSText, input.Text, eds_io_bool_address_el_e3_prefix, "I" + exiIndex.ToString("X2"), "i", (uint)(i % 8)));
                                                        edsAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + input.EDSText, input.Text, eds_io_bool_address_el_e3_prefix, "I" + exiIndex.ToString("X2"), "i", (uint)(i % 8)));
                                                    }
                                                    break;
                                                }
                                                else
                                                {
                                                    if (i < input.BitDataItem.Count)
                                                    {
                                                        // Named submodule bits go to both lists under the
                                                        // limit and end the item once over it.
                                                        if (exiIndex <= 0xFE)
                                                        {
                                                            normalAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + input.EDSText, input.BitDataItem[i].Text, eds_io_bool_address_el_e3_prefix, "I" + (exiIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                            edsAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + input.EDSText, input.BitDataItem[i].Text, eds_io_bool_address_el_e3_prefix, "I" + (exiIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                        }
                                                        else
                                                        {
                                                            break;
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Each submodule input bit past the named list adds
                                                        // an EDS-only entry, as for modules.
                                                        edsAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + input.EDSText, input.Text, eds_io_bool_address_el_e3_prefix, "I" + (exiIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                    }
                                                }
                                            }
                                            // The submodule's bytes advance exiIndex, so the next
                                            // submodule or module starts after them.
                                            exiIndex += (uint)(input.DataItemDatalength);
                                        }
                                        else
                                        {
                                            // Non-bit submodule inputs continue the word, dword
                                            // and lint counters from the module.
                                            if (input.DataItemDatalength == 2)
                                            {
                                                if (exiWordIndex <= 0xFE)
                                                {
                                                    normalAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + input.EDSText, input.Text, eds_io_word_address_el_e3_prefix, "I" + exiWordIndex.ToString("X2"), "i", 0));
                                                    edsAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + input.EDSText, input.Text, eds_io_word_address_el_e3_prefix, "I" + exiWordIndex.ToString("X2"), "i", 0));
                                                    exiWordIndex++;
                                                }
                                            }
                                            else if (input.DataItemDatalength == 4)
                                            {
                                                if (exi32Index <= 0xFE)
                                                {
                                                    normalAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + input.EDSText, input.Text, eds_io_dword_address_el_e3_prefix, "I" + exi32Index.ToString("X2"), "i", 0));
                                                    edsAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + input.EDSText, input.Text, eds_io_dword_address_el_e3_prefix, "I" + exi32Index.ToString("X2"), "i", 0));
                                                    exi32Index++;
                                                }
                                            }
                                            else if (input.DataItemDatalength == 8)
                                            {
                                                if (exi64Index <= 0xFE)
                                                {
                                                    normalAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + input.EDSText, input.Text, eds_io_lint_address_el_e3_prefix, "I" + exi64Index.ToString("X2"), "i", 0));
                                                    edsAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + input.EDSText, input.Text, eds_io_lint_address_el_e3_prefix, "I" + exi64Index.ToString("X2"), "i", 0));
                                                    exi64Index++;
                                                }
                                            }
                                        }
                                    }
                                }
                                if (item1.VirtualSubmoduleItem.IoData.Output != null)
                                {
                                    foreach (var output in item1.VirtualSubmoduleItem.IoData.Output)
                                    {
                                        if (output.InBit)
                                        {
                                            // Submodule outputs follow the module output rules
                                            // with the composite names.
                                            for (int i = 0; i < output.DataItemDatalength * 8; i++)
                                            {
                                                if (output.BitDataItem.Count == 0)
                                                {
                                                    if (exoIndex <= 0xFE)
                                                    {
                                                        normalAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + output.EDSText, output.Text, eds_io_bool_address_pd_e3_prefix, "Q" + exoIndex.ToString("X2"), "i", (uint)(i % 8)));
                                                        edsAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + output.EDSText, output.Text, eds_io_bool_address_pd_e3_prefix, "Q" + exoIndex.ToString("X2"), "i", (uint)(i % 8)));
                                                    }
                                                    break;
                                                }
                                                else
                                                {
                                                    if (i < output.BitDataItem.Count)
                                                    {
                                                        if (exoIndex <= 0xFE)
                                                        {
                                                            normalAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + output.EDSText, output.BitDataItem[i].Text, eds_io_bool_address_pd_e3_prefix, "Q" + (exoIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                            edsAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + output.EDSText, output.BitDataItem[i].Text, eds_io_bool_address_pd_e3_prefix, "Q" + (exoIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                        }
                                                        else
                                                        {
                                                            break;
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Each submodule output bit past the named list adds
                                                        // an EDS-only entry with the item's Text.
                                                        edsAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + output.EDSText, output.Text, eds_io_bool_address_pd_e3_prefix, "Q" + (exoIndex + i / 8).ToString("X2"), "bit", (uint)((i) % 8)));
                                                    }
                                                }
                                            }
                                            // exoIndex advances by the submodule item's bytes
                                            // regardless of the limit.
                                            exoIndex += (uint)(output.DataItemDatalength);
                                        }
                                        else
                                        {
                                            // Non-bit submodule outputs continue the output word,
                                            // dword and lint counters.
                                            if (output.DataItemDatalength == 2)
                                            {
                                                if (exoWordIndex <= 0xFE)
                                                {
                                                    normalAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + output.EDSText, output.Text, eds_io_word_address_pd_e3_prefix, "Q" + exoWordIndex.ToString("X2"), "i", 0));
                                                    edsAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + output.EDSText, output.Text, eds_io_word_address_pd_e3_prefix, "Q" + exoWordIndex.ToString("X2"), "i", 0));
                                                    exoWordIndex++;
                                                }
                                            }
                                            else if (output.DataItemDatalength == 4)
                                            {
                                                if (exo32Index <= 0xFE)
                                                {
                                                    normalAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + output.EDSText, output.Text, eds_io_dword_address_pd_e3_prefix, "Q" + exo32Index.ToString("X2"), "i", 0));
                                                    edsAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + output.EDSText, output.Text, eds_io_dword_address_pd_e3_prefix, "Q" + exo32Index.ToString("X2"), "i", 0));
                                                    exo32Index++;
                                                }
                                            }
                                            else if (output.DataItemDatalength == 8)
                                            {
                                                if (exo64Index <= 0xFE)
                                                {
                                                    normalAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + output.EDSText, output.Text, eds_io_lint_address_pd_e3_prefix, "Q" + exo64Index.ToString("X2"), "i", 0));
                                                    edsAddressItems1.Add(new AddressItem(0, item.SlotNum + ("_") + item.DisplayName + ("_") + item1.SlotNum + ("_") + item1.DisplayName, item.SlotNum + ("_") + item.EnglishName + ("_") + item1.SlotNum + ("_") + item1.EnglishName + ("_") + output.EDSText, output.Text, eds_io_lint_address_pd_e3_prefix, "Q" + exo64Index.ToString("X2"), "i", 0));
                                                    exo64Index++;
                                                }
                                            }
                                        }
                                    }
                                }
                                // The submodule's lists hold only its own entries.
                                item1.AddressItems = normalAddressItems1;
                                item1.EDSAddressItems = edsAddressItems1;
                                // Each normal entry is also appended to the board list and to the
                                // parent module's normal list.
                                foreach (var add in normalAddressItems1)
                                {
                                    AddressItems.Add(add);
                                    item.AddressItems.Add(add);
                                }
                                // EDS entries are likewise added to the board's and the parent
                                // module's EDS lists, so a module's EDS list ends with its
                                // submodules' entries.
                                foreach (var add in edsAddressItems1)
                                {
                                    EDSAddressItems.Add(add);
                                    item.EDSAddressItems.Add(add);
                                }
                            }
                        }
                    }
                }

            }
            // After any branch, including an unmatched Protocol, MVVM Light's default messenger
            // broadcasts an empty string under the SendMessageCommand.UpdateAddress token.
            // Recipients registered for string messages with that token receive it.
            Messenger.Default.Send("", SendMessageCommand.UpdateAddress);
            // The notifications are raised after all appends, so bindings re-read the finished
            // lists even though modules added entries after the lists were assigned.
            RaisePropertyChanged(() => AddressItems);
            RaisePropertyChanged(() => EDSAddressItems);
            
        }

    }
}
