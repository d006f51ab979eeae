/// <summary>
/// Keys 0 to 13 naming development settings: app and service identifiers, service URLs, bundle and
/// config versions, and debug or test switches.
/// </summary>
public enum DevelopmentSettingTypes
{
  FLURRY_ID = 0,
  FACEBOOK_APP_ID = 1,
  EDITOR_FACEBOOK_ID = 2,
  USE_ASSETBUNDLE_LOCALLY = 3,
  USE_SERIALIZED_MAP_DATA = 4,
  SERVICE_BASE_URL = 5,
  DO_DUPLICATE_ITEM_CHECK_AT_LOAD = 6,
  IGNORE_BUILD_REQUIREMENTS = 7,
  BUNDLE_VERSION = 8,
  CONFIGDATA_VERSION = 9,
  ENABLE_BINARY_POST = 10,
  FIRST_BASE_TO_ATTACK = 11,
  ACCELERATE_GENERATORS = 12,
  SERVICE_BASE_URL_NOT_MOBAGE = 13
}
