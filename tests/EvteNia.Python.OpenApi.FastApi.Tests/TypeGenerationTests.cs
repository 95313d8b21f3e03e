/*
 * Generates one Python module per C# test type into a fresh temporary folder, then imports those
 * modules with python3 through Python.Run and compares what they print. The tests check
 * inheritance, enum values, annotations, generic parameters, and distinct names for types that
 * share a simple name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CodeGen.Support;
using Xunit;

namespace EvteNia.Python.OpenApi.FastApi.Tests
{
    public class TypeGenerationTests
    {
        [Fact]
        public void Generate_WritesOneImportableModulePerType()
        {
            var folder = Generate(typeof(Animal), typeof(IPet), typeof(Status), typeof(Page<>), typeof(Dog), typeof(Shelter<>));

            var result = Python.Run(folder, @"
import animal, pet, status, page, dog, shelter
print([base.__name__ for base in dog.Dog.__bases__], status.Status.Sold.value, dog.Dog.__annotations__)
print(page.Page.__parameters__, animal.Animal.__annotations__, shelter.Shelter.__parameters__)
");

            // The expected output shows the interface IPet appearing as base Pet, Sold carrying
            // its C# value 1, and the nullable DateTime becoming Optional[datetime].
            Assert.Equal(@"['Animal', 'Pet'] 1 {'State': <enum 'Status'>, 'Friends': page.Page[animal.Animal]}
(~T,) {'Name': <class 'str'>, 'Born': typing.Optional[datetime.datetime]} (~T,)
", result);
        }

        [Fact]
        public void Generate_GivesClashingTypesDistinctNames()
        {
            // Both types are named Item, so the expected module and class names carry their
            // namespace as a prefix.
            var folder = Generate(typeof(Shop.Item), typeof(Zoo.Item));

            Assert.Equal("ShopItem ZooItem\n", Python.Run(folder, "from shop_item import ShopItem\nfrom zoo_item import ZooItem\nprint(ShopItem.__name__, ZooItem.__name__)"));
        }

        /// <summary>
        /// Each call gets its own Guid-named folder, so tests never share generated files.
        /// </summary>
        private static string Generate(params Type[] types)
        {
            var folder = Path.Combine(Path.GetTempPath(), "pytypes-" + Guid.NewGuid().ToString("N"));
            FastApiServices.Generate(types, folder).Generate();
            return folder;
        }

        public enum Status { Available, Sold }

        public interface IPet { Status State { get; } }

        public class Animal { public string Name { get; set; } public DateTime? Born { get; set; } }

        public class Page<T> { public List<T> Items { get; set; } public int Total { get; set; } }

        public class Dog : Animal, IPet { public Status State { get; set; } public Page<Animal> Friends { get; set; } }

        /// <summary>
        /// Shelter is abstract and generic, yet its module still imports and exposes ~T as its type
        /// parameter.
        /// </summary>
        public abstract class Shelter<T> { public List<T> Residents { get; set; } }
    }
}

namespace EvteNia.Python.OpenApi.FastApi.Tests.Shop
{
    public class Item { public int Id { get; set; } }
}

namespace EvteNia.Python.OpenApi.FastApi.Tests.Zoo
{
    public class Item { public string Name { get; set; } }
}
