/*
 * Loads shop categories and rebuilds them into a nested tree with readable paths. GetTree first
 * fetches every category into CategoriesList and the bare id hierarchy into Plain_Tree. It then
 * walks each top-level node recursively through GetCategoryData, which matches nodes to categories
 * by id, picks a name and builds a FullPath joined with "=>". Along the way AddToFullNameList
 * collects one path-and-id entry per distinct path into CategoryListWithFullName, and progress
 * goes to the Executor after each top-level node.
 */
using ShoperSharp.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ShoperSharp.Managers
{
    public class CategoryManager
    {
        Executor shoperConn;

        public List<ShoperSharp.Entities.category> CategoriesList { get; set; }

        public List<ShoperSharp.Entities.category_tree> Plain_Tree { get; set; }

        public List<ShoperSharp.Entities.category_tree_filled> CategoryTree { get; set; }

        public List<ShoperSharp.Entities.category_simple_info> CategoryListWithFullName { get; set; }

        public CategoryManager(Executor shoperConnection)
        {
            shoperConn = shoperConnection;
            CategoriesList = new List<category>();
            Plain_Tree = new List<category_tree>();
        }

        public List<category> GetAll()
        {
            CategoriesList = shoperConn.RequestForGetList<category>("categories", null);
            return CategoriesList;
        }
        /// <summary>
        /// Pobiera płaską strukturę listę.
        /// </summary>
        /// <returns></returns>
        public List<category_tree> GetPlainTree()
        {
            // Fetches the nested tree in one request for page 1 rather than as a paged list.
            Plain_Tree = shoperConn.RequestForGet<List<category_tree>>("categories-tree", 1, null);

            return Plain_Tree;
        }
        /// <summary>
        /// Pobiera pełne dane na temat kategorii, które są w Plain_Tree.
        /// </summary>
        /// <returns></returns>
        public List<category_tree_filled> GetTree()
        {
            // Both fetches have to finish first, because GetCategoryData looks nodes up in
            // CategoriesList and the loop walks Plain_Tree.
            GetAll();
            GetPlainTree();

            CategoryTree = new List<category_tree_filled>();
            // This list is created here and not in the constructor, so it has to exist before the
            // recursion calls AddToFullNameList, and each GetTree call starts both outputs fresh.
            CategoryListWithFullName = new List<category_simple_info>();
            
            for (int i = 0; i < Plain_Tree.Count; i++)
            {

                CategoryTree.Add(GetCategoryData(Plain_Tree[i]));
                // Progress counts only top-level nodes, for example 1/3, 2/3 and 3/3 for three
                // roots, and any exception from the report is swallowed so the build carries on.
                try
                {
                    shoperConn.OnPostepPrac(i + 1, Plain_Tree.Count, "Budowanie drzewka kategorii");
                }
                catch
                {
                }
            }



            return CategoryTree;
        }

        public int Add(category_insert category)
        {
            return shoperConn.RequestForInsert("categories", category);
        }

        public void Delete(int id)
        {
            shoperConn.RequestForDelete("categories", id);
        }

        #region Prywatne
        private category_tree_filled GetCategoryData(category_tree catTree, string rootName = null)
        {
            category_tree_filled category_Tree_Filled = new category_tree_filled();

            // Matches the tree node to a fetched category by id. When nothing matches, the node
            // stays unfilled, but its children are still walked.
            category category = CategoriesList.Where(x => x.category_id == catTree.id).FirstOrDefault();
            
            if (category != null)
            {

                category_Tree_Filled.category = category;
                category_Tree_Filled.id = category.category_id.Value;

                // Prefers the translation for GlobalSettings.LangID and otherwise takes the first
                // one; a category with no translations makes First throw.
                if (category.translations.Any(x => x.Value.lang_id == GlobalSettings.LangID))
                    category_Tree_Filled.name = category.translations.Where(x => x.Value.lang_id == GlobalSettings.LangID).First().Value.name;
                else
                    category_Tree_Filled.name = category.translations.First().Value.name;

                if (rootName == null)

                {
                    category_Tree_Filled.FullPath = category_Tree_Filled.name;
                    AddToFullNameList(category_Tree_Filled);
                }

                else
                {
                    // Appends the parent path, "=>" and the node's own name to the FullPath of the
                    // new object, so a child Poetry under the parent path Books ends in
                    // Books=>Poetry.
                    category_Tree_Filled.FullPath = category_Tree_Filled.FullPath + rootName + "=>" + category_Tree_Filled.name;
                    AddToFullNameList(category_Tree_Filled);
                }

                
            }
            
            if (catTree.children != null && catTree.children.Count > 0)
            {
                for (int i = 0; i < catTree.children.Count; i++)
                {
                    category_tree_filled catChild;
                    // Each child receives this node's FullPath as its rootName, and an unmatched
                    // node passes on whatever FullPath its fresh object holds.
                    catChild = GetCategoryData(catTree.children[i], category_Tree_Filled.FullPath);
                    category_Tree_Filled.subCategories.Add(catChild);
                }
            }

            return category_Tree_Filled;
        }

        private void AddToFullNameList(category_tree_filled category)
        {
            // Only the first category seen for a given FullPath is kept, so two same-named
            // siblings share one entry that carries the earlier id.
            if (!CategoryListWithFullName.Any(x=>x.FullPath==category.FullPath))
            {
                CategoryListWithFullName.Add(new category_simple_info { FullPath = category.FullPath, id = category.id });
            }
        }

        

        #endregion    
    }
}
