-- Content database (app.db) as SQL text: one CREATE TABLE per content table, columns as the row classes in
-- LanteFen/Models/DB map them, then the rows.
CREATE TABLE "achievement" ("achievement_id" integer primary key autoincrement, "achievement_type" varchar, "reference_id" integer, "title" varchar, "description" varchar, "google_id" varchar, "icon" varchar);
CREATE TABLE "adjacent_tile_group" ("adjacent_tile_group_id" integer primary key autoincrement, "tile_group_1_id" integer, "tile_group_2_id" integer);
CREATE TABLE "animation" ("animation_id" integer primary key autoincrement, "animation_name" varchar, "particle_effect_name" varchar, "asset_library_animation_id" integer);
CREATE TABLE "asset" ("asset_id" integer primary key autoincrement, "asset_name" varchar, "asset_type" varchar, "json_data" varchar, "json_type" varchar, "app_library_json_asset_id" integer, "app_library_3d_asset_id" integer, "app_library_3d_texture_id" integer, "app_library_3d_template_id" integer, "app_library_animation_id" integer);
CREATE TABLE "character" ("character_id" integer primary key autoincrement, "character_type" varchar, "character_name" varchar, "display_name" varchar, "character_gender" varchar, "character_sprite_name" varchar, "character_speed" float, "bundle_name" varchar, "resource_path" varchar, "icon_path" varchar, "tier" integer, "staying_time" integer, "is_unique" integer, "unlock_level" integer);
CREATE TABLE "character_asset" ("character_asset_id" integer primary key autoincrement, "character_id" integer, "asset_id" integer);
CREATE TABLE "dialog" ("dialog_id" integer primary key autoincrement, "dialog_group_id" integer, "character_id" integer, "face_animation" integer, "body_animation" integer, "item_id" integer, "structure_id" integer, "icon_path" varchar, "dialog_order" integer, "dialog_text" varchar);
CREATE TABLE "dialog_group" ("dialog_group_id" integer primary key autoincrement, "next_dialog_group_id" integer);
CREATE TABLE "dynamic_quest" ("dynamic_quest_id" integer primary key autoincrement, "quest_type" varchar, "user_level" integer, "quantity" integer, "time_limited_chance" float, "quest_period" integer, "give_quest_reward_coin_multiplier" float, "reward_coin" integer, "reward_gem" integer, "reward_xp" integer);
CREATE TABLE "dynamic_quest_template" ("dynamic_quest_template_id" integer primary key autoincrement, "quest_type" varchar, "quest_character_id" integer, "quest_title" varchar, "start_face_animation" integer, "start_body_animation" integer, "finish_face_animation" integer, "finish_body_animation" integer);
CREATE TABLE "facility_event" ("facility_event_id" integer primary key autoincrement, "structure_id" integer, "event_name" varchar, "icon_path" varchar, "unlock_level" integer, "period" integer, "rush_gem" integer, "earn_coin" integer, "earn_xp" integer);
CREATE TABLE "factory_slot" ("factory_slot_id" integer primary key autoincrement, "structure_id" integer, "slot" integer, "buy_gem" integer);
CREATE TABLE "fetcher_reward_chance" ("fetcher_reward_chance_id" integer primary key autoincrement, "structure_id" integer, "total_cart" integer, "cart" integer, "item_id" integer, "item_quantity" integer, "item_chance" float);
CREATE TABLE "general_config" ("user_id" integer primary key autoincrement, "max_level_bonus_gem" integer, "order_board_multiplier" float, "reward_multiplier" float, "time_multiplier_min" float, "time_multiplier_max" float, "boat_reward_coin_multiplier" float, "boat_reward_xp_multiplier" float, "rush_boat_time_to_one_gem_ratio" integer, "market_advertisement_sell_cool_down_time" integer);
CREATE TABLE "guest_budget" ("guest_budget_id" integer primary key autoincrement, "character_id" integer, "budget_house_coin" integer, "budget_house_xp" integer, "budget_facility_coin" integer, "budget_facility_xp" integer, "budget_order_coin" integer, "budget_tips_coin" integer, "budget_tips_xp" integer, "budget_tips_gem" integer, "budget_tips_gem_chance" float);
CREATE TABLE "guest_drop_chance_zone" ("guest_drop_chance_zone_id" integer primary key autoincrement, "tier" integer, "start_chance_zone" integer, "high_chance_zone" integer, "no_chance_zone" integer);
CREATE TABLE "guest_drop_sequence" ("guest_drop_sequence_id" integer primary key autoincrement, "item_id" integer);
CREATE TABLE "guest_expansion_item" ("guest_expansion_item_id" integer primary key autoincrement, "character_id" integer, "item_id" integer, "chance" float);
CREATE TABLE "guest_interaction" ("guest_interaction_id" integer primary key autoincrement, "unlock_level" integer, "interaction_name" varchar, "icon_name" varchar, "wait_period" integer, "interact_text" varchar, "interact_period" integer, "earn_coin" integer, "earn_xp" integer, "interact_rush" integer, "interact_drop_special_chance" float, "interact_drop_raw_chance" float, "interact_drop_crafted_chance" float, "interact_drop_special_item_1" varchar, "interact_drop_special_item_1_chance" float, "interact_drop_special_item_2" varchar, "interact_drop_special_item_2_chance" float, "interact_drop_special_item_3" varchar, "interact_drop_special_item_3_chance" float, "interact_drop_special_item_4" varchar, "interact_drop_special_item_4_chance" float, "interact_drop_special_item_5" varchar, "interact_drop_special_item_5_chance" float, "interact_drop_special_item_6" varchar, "interact_drop_special_item_6_chance" float, "interact_drop_special_item_7" varchar, "interact_drop_special_item_7_chance" float);
CREATE TABLE "guest_quest_requirement" ("guest_quest_requirement_id" integer primary key autoincrement, "character_id" integer, "quest_id" integer);
CREATE TABLE "iap_product" ("iap_product_id" integer primary key autoincrement, "name" varchar, "sprite_name" varchar, "sku" varchar, "type" varchar, "amount" integer, "purchase_cost" float, "bonus" varchar);
CREATE TABLE "imo_spot" ("imo_spot_id" integer primary key autoincrement, "imo_spot_name" varchar, "position_x" float, "position_z" float);
CREATE TABLE "imo_trigger" ("imo_trigger_id" integer primary key autoincrement, "structure_id" integer, "character_id" integer, "imo_animation_name" varchar, "start_imo_spot_name" varchar, "finish_imo_spot_name" varchar, "finish_end_map_cutscene" integer, "rotation" float, "camera_focus_type" varchar, "bubble_sprite_name" varchar, "bubble_quest_id" integer, "bubble_structure_id" integer, "bubble_item_id" integer, "dialog_group_id" integer, "hide_bubble_after_dialog" integer, "appear_quest_id" integer, "appear_map_cutscene_name" varchar, "appear_tile_group_id" integer, "appear_tutorial_id" varchar, "disappear_quest_id" integer, "disappear_map_cutscene_name" varchar, "disappear_quest_id_after_start_dialog" integer, "disappear_tutorial_id" varchar, "disappear_on_click" integer);
CREATE TABLE "item" ("item_id" integer primary key autoincrement, "item_type" varchar, "edible" integer, "servable" integer, "order_noun_1" varchar, "order_noun_2" varchar, "order_noun_3" varchar, "order_noun_4" varchar, "buy_gem" integer, "sell_coin" integer, "unlock_level" integer, "item_name" varchar, "item_description" varchar, "item_time_needed" integer, "got_quest_item_text" varchar, "plural_name" varchar, "item_sprite_name" varchar, "item_icon_path" varchar, "structure_hint_buy_gem" integer, "item_order_skip_gem" integer, "item_order_structure_id" integer, "item_order_coin" integer, "item_order_gem" integer, "item_order_xp" integer, "effort_value" integer, "crafting_sfx" varchar);
CREATE TABLE "item_craft_material" ("item_craft_material_id" integer primary key autoincrement, "item_id" integer, "material_item_id" integer, "quantity" integer);
CREATE TABLE "item_craft_recipe" ("item_id" integer primary key, "structure_id" integer, "quantity" integer, "unlock_level" integer, "craft_period" integer, "rush_gem" integer, "earn_xp" integer, "item_craft_text" varchar);
CREATE TABLE "item_requirement" ("item_requirement_id" integer primary key autoincrement, "structure_id" integer, "rating" integer, "item_id" integer, "quantity" integer);
CREATE TABLE "level_bundle_mapping" ("user_level" integer primary key, "notify_level" integer, "structure_bundle_name" varchar, "character_bundle_name" varchar);
CREATE TABLE "level_config" ("user_level" integer primary key autoincrement, "require_xp" integer, "max_energy" integer, "reward_coin" integer, "reward_gem" integer, "guest_per_boat" integer, "dynamic_quest_count" integer, "unique_guest_chance" float, "tier_1_guest_portion" integer, "tier_2_guest_portion" integer, "tier_3_guest_portion" integer, "tier_4_guest_portion" integer, "tier_5_guest_portion" integer, "guest_item_order_chance" float, "order_board_recharge_period" integer, "order_board_rush_gem" integer, "order_board_max_item" integer, "complete_order_count" integer, "partial_complete_order_count" integer, "far_from_complete_order_count" integer, "time_limit_orders_count" integer, "resort_capacity" integer, "storage_raw_item_chance" float, "storage_craft_item_chance" float, "storage_ingredients_item_chance" float, "storage_random_item_chance" float, "guest_interaction_recharge_period" integer);
CREATE TABLE "level_daily_bonus" ("level_daily_bonus_id" integer primary key autoincrement, "user_level" integer, "day_ref" integer, "coin" integer, "gem" integer);
CREATE TABLE "level_expansion_drop_item" ("level_expansion_drop_item_id" integer primary key autoincrement, "user_level" integer, "item_id" integer, "item_xp" integer, "item_quantity" integer);
CREATE TABLE "level_rare_drop_item" ("level_rare_drop_item_id" integer primary key autoincrement, "user_level" integer, "item_id" integer, "item_xp" integer, "item_quantity" integer);
CREATE TABLE "locked_user_structure" ("locked_user_structure_id" integer primary key autoincrement, "structure_id" integer, "map_id" integer, "rating" integer, "position_x" float, "position_z" float, "rotation" integer, "is_invisible" integer);
CREATE TABLE "map_cutscene" ("map_cutscene_id" integer primary key autoincrement, "map_cutscene_name" varchar, "map_cutscene_order" integer, "dialog_group_id" integer);
CREATE TABLE "market_hot_item" ("market_hot_item_id" integer primary key autoincrement, "item_id" integer, "period" integer, "unlock_level" integer, "min_period" integer, "max_period" integer, "advertisement_min_period" integer, "advertisement_max_period" integer, "hot_item_description" varchar, "xp_multiplier" float, "coin_multiplier" float);
CREATE TABLE "market_slot" ("market_slot_id" integer primary key autoincrement, "structure_id" integer, "slot" integer, "buy_gem" integer, "slot_type" varchar);
CREATE TABLE "obstacle_drop_chance_zone" ("obstacle_drop_chance_zone_id" integer primary key autoincrement, "structure_id" integer, "tier" integer, "start_chance_zone" integer, "high_chance_zone" integer, "no_chance_zone" integer);
CREATE TABLE "obstacle_drop_sequence" ("obstacle_drop_sequence_id" integer primary key autoincrement, "item_id" integer);
CREATE TABLE "obstacle_expansion_item" ("obstacle_expansion_item_id" integer primary key autoincrement, "structure_id" integer, "item_id" integer, "tier" integer, "chance" float);
CREATE TABLE "order_boat" ("order_boat_id" integer primary key autoincrement, "unlock_level" integer, "boat_min_time" integer, "boat_max_time" integer, "boat_raw_item_effort_value" integer, "boat_raw_item_max_quantity" integer, "boat_raw_item_cart" integer, "boat_craft_item_effort_value" integer, "boat_craft_item_max_quantity" integer, "boat_craft_item_cart" integer, "boat_session_reset_time" integer);
CREATE TABLE "panel_animation" ("panel_animation_id" integer primary key autoincrement, "animation_type" varchar, "character_id" integer, "face_animation" integer, "body_animation" integer);
CREATE TABLE "quest" ("quest_id" integer primary key autoincrement, "quest_title" varchar, "quest_order" integer, "quest_manual_label" varchar, "quest_description" varchar, "start_face_animation" integer, "start_body_animation" integer, "quest_finish_description" varchar, "finish_face_animation" integer, "finish_body_animation" integer, "auto_start" integer, "is_visible" integer, "quest_character_id" integer, "unlock_level" integer, "time_limited" integer, "quest_period" integer, "extend_gem" integer, "reward_coin" integer, "reward_gem" integer, "reward_xp" integer, "fly_to_structure_id" integer, "start_dialog_group_id" integer, "finish_dialog_group_id" integer, "alternative_dialog_group_id" integer);
CREATE TABLE "quest_currency_requirement" ("quest_currency_requirement_id" integer primary key autoincrement, "quest_id" integer, "require_coin" integer, "require_gem" integer);
CREATE TABLE "quest_event_requirement" ("quest_event_requirement_id" integer primary key autoincrement, "quest_id" integer, "structure_id" integer, "facility_event_id" integer, "count" integer);
CREATE TABLE "quest_imo_requirement" ("quest_imo_requirement_id" integer primary key autoincrement, "quest_id" integer, "imo_trigger_id" integer, "quantity" integer, "visible" integer);
CREATE TABLE "quest_item_requirement" ("quest_item_requirement_id" integer primary key autoincrement, "quest_id" integer, "item_id" integer, "quantity" integer, "consume" integer);
CREATE TABLE "quest_item_reward" ("quest_item_reward_id" integer primary key autoincrement, "quest_id" integer, "item_id" integer, "quantity" integer);
CREATE TABLE "quest_move_requirement" ("quest_move_requirement_id" integer primary key autoincrement, "quest_id" integer, "structure_id" integer);
CREATE TABLE "quest_prerequisite" ("quest_prerequisite_id" integer primary key autoincrement, "quest_id" integer, "required_quest_id" integer);
CREATE TABLE "quest_read_requirement" ("quest_read_requirement_id" integer primary key autoincrement, "quest_id" integer, "task_text" varchar);
CREATE TABLE "quest_remove_requirement" ("quest_remove_requirement_id" integer primary key autoincrement, "quest_id" integer, "structure_id" integer, "rating" integer, "quantity" integer);
CREATE TABLE "quest_requirement" ("quest_requirement_id" integer primary key autoincrement, "structure_id" integer, "quest_id" integer);
CREATE TABLE "quest_storage_requirement" ("quest_storage_requirement_id" integer primary key autoincrement, "quest_id" integer, "storage_count" integer);
CREATE TABLE "quest_structure_requirement" ("quest_structure_requirement_id" integer primary key autoincrement, "quest_id" integer, "structure_id" integer, "rating" integer, "quantity" integer);
CREATE TABLE "quest_tile_group_requirement" ("quest_tile_group_requirement_id" integer primary key autoincrement, "quest_id" integer, "tile_group_id" integer);
CREATE TABLE "resource_drop_chance_zone" ("resource_drop_chance_zone_id" integer primary key autoincrement, "structure_id" integer, "start_chance_zone" integer, "high_chance_zone" integer, "no_chance_zone" integer);
CREATE TABLE "resource_drop_sequence" ("resource_drop_sequence_id" integer primary key autoincrement, "item_id" integer);
CREATE TABLE "resource_item" ("resource_item_id" integer primary key autoincrement, "structure_id" integer, "item_id" integer, "quantity" integer);
CREATE TABLE "resource_rare_item" ("resource_rare_item_id" integer primary key autoincrement, "structure_id" integer, "item_id" integer, "quantity" integer, "chance" float);
CREATE TABLE "session_config" ("session_config_id" integer primary key autoincrement, "boat_raw_item_base_effort_value" integer, "boat_craft_item_base_effort_value" integer, "market_item_min_effort_value" integer, "market_item_max_effort_value" integer, "guest_item_min_effort_value" integer, "guest_item_max_effort_value" integer);
CREATE TABLE "slot_machine_buyin" ("slot_machine_buyin_id" integer primary key autoincrement, "spin_type" varchar, "buyin_type" varchar, "buyin_amount" integer, "user_level" integer);
CREATE TABLE "slot_machine_multiplier" ("slot_machine_multiplier_id" integer primary key autoincrement, "buyin_multiplier" float, "payout_multiplier" float, "spin_type" varchar, "multiplier_chance" float, "name" varchar, "image_path" varchar, "max_win_prize" varchar, "special_item_id" integer);
CREATE TABLE "slot_machine_payout" ("slot_machine_payout_id" integer primary key autoincrement, "spin_type" varchar, "payout_type" varchar, "payout_item_id" integer, "payout_count" integer, "payout_chance" float, "coin_multiplier" float, "unlock_level" integer, "win_size" integer, "face_animation" integer, "body_animation" integer);
CREATE TABLE "storage_capacity_rating" ("storage_capacity_rating_id" integer primary key autoincrement, "rating" integer, "unlock_level" integer, "require_coin" integer, "earn_xp" integer, "capacity" integer);
CREATE TABLE "storage_item_requirement" ("storage_item_requirement_id" integer primary key autoincrement, "rating" integer, "item_id" integer, "quantity" integer);
CREATE TABLE "structure" ("structure_id" integer primary key autoincrement, "structure_type" varchar, "structure_name" varchar, "structure_description" varchar, "display_name" varchar, "working_text" varchar, "structure_size_x" integer, "structure_size_z" integer, "structure_tag" varchar, "allow_spawn" integer, "not_allow_build" integer, "not_allow_move" integer, "not_allow_remove" integer, "recipe_text" varchar, "second_build_time" integer, "remove_period" integer, "remove_energy" integer, "cooldown_period" integer, "resources_search_period" integer, "search_energy" integer, "search_xp" integer, "search_rush_gem" integer);
CREATE TABLE "structure_boost" ("structure_boost_id" integer primary key autoincrement, "structure_id" integer, "structure_boost_type" varchar, "start_boost_rating" integer, "boost_count" integer, "boost_multiplier" float);
CREATE TABLE "structure_boost_item" ("structure_boost_item_id" integer primary key autoincrement, "boost_rating" integer, "item_id" integer, "item_quantity" integer);
CREATE TABLE "structure_build_cost" ("structure_build_cost_id" integer primary key autoincrement, "structure_id" integer, "count" integer, "require_coin" integer, "require_gem" integer);
CREATE TABLE "structure_config" ("structure_config_id" integer primary key autoincrement, "search_period" integer, "factory_spot_cooldown_period" integer);
CREATE TABLE "structure_max_count" ("structure_max_count_id" integer primary key autoincrement, "structure_id" integer, "user_level" integer, "count" integer);
CREATE TABLE "structure_rating" ("structure_rating_id" integer primary key autoincrement, "structure_id" integer, "rating" integer, "unlock_level" integer, "require_coin" integer, "require_gem" integer, "require_period" integer, "rush_gem" integer, "collect_coin_max" integer, "collect_coin_max_period" integer, "collect_xp_max" integer, "serve_period" integer, "structure_spot_count" integer, "earn_coin" integer, "earn_xp" integer, "facility_event_reward_modifier" integer, "resource_path" varchar, "icon_path" varchar, "structure_sprite_name" varchar);
CREATE TABLE "tile_group" ("tile_group_id" integer primary key autoincrement, "unlock_level" integer, "buy_coin" integer, "available" integer, "available_quest_id" integer, "visible" integer, "remove_coin_per_unit" integer, "remove_earn_xp_per_unit" integer);
CREATE TABLE "tile_group_item_requirement" ("tile_group_item_requirement_id" integer primary key autoincrement, "tile_group_id" integer, "item_id" integer, "quantity" integer);
CREATE TABLE "tile_type" ("tile_type_id" integer primary key autoincrement, "tile_type_name" varchar, "tile_type_sprite_name" varchar, "build_coin" integer, "unlock_level" integer);
CREATE TABLE "time_limit_orders_noun" ("time_limit_orders_noun_id" integer primary key autoincrement, "npc" varchar, "level_show_from" integer, "adjective_1" varchar, "adjective_2" varchar, "adjective_3" varchar, "adjective_4" varchar);
CREATE TABLE "tutorial_dialog" ("tutorial_dialog_id" integer primary key autoincrement, "tutorial_dialog_name" varchar, "next_tutorial_dialog_name" varchar, "character_id" integer, "face_animation" integer, "body_animation" integer, "icon_path" varchar, "dialog_text" varchar);
CREATE TABLE "tutorial_prerequisite" ("tutorial_prerequisite_id" integer primary key autoincrement, "tutorial_id" varchar, "required_tutorial_id" varchar, "quest_id" integer);
CREATE TABLE "unique_guest_desire" ("unique_guest_desire_id" integer primary key autoincrement, "character_id" integer, "desire_house_structure_id" integer, "desire_house_rating" integer, "desire_facility_structure_id" integer, "desire_facility_rating" integer, "desire_item_id" integer);
CREATE TABLE "unique_guest_drop_chance_zone" ("unique_guest_drop_chance_zone_id" integer primary key autoincrement, "character_id" integer, "start_chance_zone" integer, "high_chance_zone" integer, "no_chance_zone" integer);
CREATE TABLE "unique_guest_trigger" ("unique_guest_trigger_id" integer primary key autoincrement, "quest_id" integer, "character_id" integer, "trigger_type" varchar);
CREATE TABLE "user_tile" ("user_tile_id" integer primary key autoincrement, "map_id" integer, "row" integer, "column" integer, "tile_type_id" integer, "variation_index" integer, "tile_group_id" integer);
CREATE TABLE "vehicle" ("vehicle_id" integer primary key autoincrement, "vehicle_name" varchar, "tier" integer, "spawn_period" integer, "tween_in_period" integer, "stay_period" integer, "tween_out_period" integer, "rush_gem" integer, "vehicle_sprite_name" varchar, "bundle_name" varchar, "resource_path" varchar, "icon_path" varchar, "unlock_level" integer);
-- Rows: levels 1-4, two structures of each type, items and recipes, quests with each requirement kind.
INSERT INTO "general_config" ("user_id","max_level_bonus_gem","order_board_multiplier","reward_multiplier","time_multiplier_min","time_multiplier_max","boat_reward_coin_multiplier","boat_reward_xp_multiplier","rush_boat_time_to_one_gem_ratio","market_advertisement_sell_cool_down_time") VALUES
(1,5,1.5,1.0,0.8,1.2,1.0,1.0,600,300);
INSERT INTO "structure_config" VALUES (1,30,60);
INSERT INTO "level_config" ("user_level","require_xp","max_energy","reward_coin","reward_gem","guest_per_boat","dynamic_quest_count","unique_guest_chance","tier_1_guest_portion","tier_2_guest_portion","guest_item_order_chance","order_board_recharge_period","order_board_rush_gem","order_board_max_item","complete_order_count","partial_complete_order_count","far_from_complete_order_count","time_limit_orders_count","resort_capacity","storage_raw_item_chance","storage_craft_item_chance","storage_ingredients_item_chance","storage_random_item_chance","guest_interaction_recharge_period") VALUES
(1,100,20,1000,20,2,1,0.0,100,0,0.5,300,2,2,1,1,1,0,6,0.4,0.3,0.2,0.1,120),
(2,300,22,500,3,3,2,0.1,80,20,0.5,300,3,3,1,1,1,1,8,0.4,0.3,0.2,0.1,120),
(3,700,24,800,4,3,2,0.1,70,30,0.6,360,3,3,2,1,1,1,10,0.4,0.3,0.2,0.1,120),
(4,1500,26,1200,5,4,3,0.2,60,40,0.6,360,4,4,2,1,1,1,12,0.4,0.3,0.2,0.1,120);
INSERT INTO "level_daily_bonus" ("user_level","day_ref","coin","gem") VALUES
(1,1,100,0),(1,2,200,0),(1,3,0,2),(2,1,150,0),(2,2,250,0),(2,3,0,3),(3,1,200,0),(3,2,300,0),(3,3,0,4),(4,1,250,0),(4,2,400,0),(4,3,0,5);
INSERT INTO "level_rare_drop_item" ("user_level","item_id","item_xp","item_quantity") VALUES (1,301,20,1),(2,301,100,2);
INSERT INTO "level_expansion_drop_item" ("user_level","item_id","item_xp","item_quantity") VALUES (1,302,50,1),(2,302,150,1);
INSERT INTO "level_bundle_mapping" ("user_level","notify_level") VALUES (1,1),(2,2),(3,3),(4,4);
INSERT INTO "structure" ("structure_id","structure_type","structure_name","display_name","structure_description","structure_size_x","structure_size_z","allow_spawn","not_allow_build","not_allow_move","not_allow_remove","recipe_text","second_build_time","remove_period","remove_energy","cooldown_period","resources_search_period","search_energy","search_xp","search_rush_gem","structure_tag") VALUES
(1,'house','Beach Hut','Beach Hut','A hut by the sea.',2,2,1,0,0,0,NULL,0,0,0,0,0,0,0,0,'land'),
(2,'house','Villa','Villa','A roomy villa.',3,3,1,0,0,0,NULL,0,0,0,0,0,0,0,0,'land'),
(3,'resource','Palm Grove','Palm Grove','Coconuts and berries.',2,2,0,0,0,0,NULL,0,0,0,120,30,1,2,2,'land'),
(4,'resource','Water Fountain','Water Fountain','Water for wheat and eggs.',2,2,0,0,0,0,NULL,0,0,0,180,30,1,3,2,'land'),
(5,'facility','Jacuzzi','Jacuzzi','Warm bubbles.',2,2,1,0,0,0,NULL,0,0,0,0,0,0,0,0,'land'),
(6,'facility','Pool','Pool','A cool swim.',2,2,1,0,0,0,NULL,0,0,0,0,0,0,0,0,'land'),
(7,'factory','Cafe','Cafe','Makes drinks and ice.',2,2,1,0,0,0,'Cafe recipes',30,0,0,0,0,0,0,0,'land'),
(15,'factory','Ice Cream Parlor','Ice Cream Parlor','Sweets and bread.',2,2,1,0,0,0,'Ice Cream Parlor recipes',40,0,0,0,0,0,0,0,'land'),
(9,'decoration','Flower Bed','Flower Bed','Pretty flowers.',1,1,0,0,0,0,NULL,0,0,0,0,0,0,0,0,'land'),
(10,'decoration','Lamp Post','Lamp Post','Lights the path.',1,1,0,0,0,0,NULL,0,0,0,0,0,0,0,0,'land'),
(11,'landmark','Lighthouse','Lighthouse','Seen from afar.',2,2,0,0,0,0,NULL,0,0,0,0,0,0,0,0,'land'),
(12,'landmark','Statue','Statue','The island founder.',2,2,0,0,0,0,NULL,0,0,0,0,0,0,0,0,'land'),
(13,'pier','Pier','Pier','Boats land here.',3,2,0,1,0,1,NULL,0,0,0,0,0,0,0,0,'both'),
(14,'pier','Dock','Dock','A second landing.',3,2,0,0,0,1,NULL,0,0,0,0,0,0,0,0,'both'),
(8,'obstacle','Bush','Bush','Blocks the way.',1,1,1,1,1,0,NULL,0,10,1,0,0,0,0,0,'land'),
(16,'obstacle','Boulder','Boulder','A big rock.',2,2,1,1,1,0,NULL,0,20,2,0,0,0,0,0,'land'),
(17,'imo_structure','Tent','Tent','A traveller camps here.',2,2,0,1,1,1,NULL,0,0,0,0,0,0,0,0,'land'),
(18,'imo_structure','Campfire','Campfire','Stories at night.',1,1,0,1,1,1,NULL,0,0,0,0,0,0,0,0,'land'),
(19,'market','Market','Market','Sells your goods.',2,2,1,0,0,1,NULL,0,0,0,0,0,0,0,0,'land'),
(20,'market','Bazaar','Bazaar','A bigger market.',3,2,1,0,0,1,NULL,0,0,0,0,0,0,0,0,'land'),
(21,'casino','Casino','Casino','Try your luck.',2,2,1,0,0,1,NULL,0,0,0,0,0,0,0,0,'land'),
(22,'casino','Arcade','Arcade','Games for all.',2,2,1,0,0,1,NULL,0,0,0,0,0,0,0,0,'land'),
(52,'order_board','Order Board','Order Board','Orders from visitors.',1,1,0,0,0,1,NULL,0,0,0,0,0,0,0,0,'land'),
(24,'order_board','Notice Board','Notice Board','More orders.',1,1,0,0,0,1,NULL,0,0,0,0,0,0,0,0,'land'),
(121,'factory','University','University','Teaches your factories to work faster.',3,3,1,0,0,1,NULL,0,0,0,0,0,0,0,0,'land');
-- A structure's first rating has the structure's id: the build panel and the item panels look the first rating up by it.
INSERT INTO "structure_rating" ("structure_rating_id","structure_id","rating","unlock_level","require_coin","require_gem","require_period","rush_gem","collect_coin_max","collect_coin_max_period","collect_xp_max","serve_period","structure_spot_count","earn_coin","earn_xp","facility_event_reward_modifier","resource_path","icon_path","structure_sprite_name") VALUES
(1,1,1,1,100,0,10,1,50,600,10,20,2,0,10,0,'Structure/BeachHut1','Icon/BeachHut1','BeachHut1'),
(2001,1,2,2,300,0,60,2,100,600,20,20,3,0,20,0,'Structure/BeachHut2','Icon/BeachHut2','BeachHut2'),
(2,2,1,2,500,0,120,3,120,900,25,30,3,0,25,0,'Structure/Villa1','Icon/Villa1','Villa1'),
(2002,2,2,3,900,0,300,5,200,900,40,30,4,0,40,0,'Structure/Villa2','Icon/Villa2','Villa2'),
(3,3,1,1,50,0,5,1,0,0,0,0,2,0,5,0,'Structure/PalmGrove1','Icon/PalmGrove1','PalmGrove1'),
(4,4,1,1,150,0,30,1,0,0,0,0,2,0,10,0,'Structure/WaterFountain1','Icon/WaterFountain1','WaterFountain1'),
(5,5,1,1,200,0,20,1,60,600,15,15,2,0,15,50,'Structure/Jacuzzi1','Icon/Jacuzzi1','Jacuzzi1'),
(2005,5,2,3,600,0,120,3,120,600,30,15,3,0,30,60,'Structure/Jacuzzi2','Icon/Jacuzzi2','Jacuzzi2'),
(6,6,1,2,250,0,30,1,70,600,15,15,2,0,15,50,'Structure/Pool1','Icon/Pool1','Pool1'),
(2006,6,2,3,700,0,120,3,140,600,30,15,3,0,30,60,'Structure/Pool2','Icon/Pool2','Pool2'),
(7,7,1,1,150,0,15,1,0,0,0,10,2,0,10,0,'Structure/Cafe1','Icon/Cafe1','Cafe1'),
(2007,7,2,1,500,0,120,3,0,0,0,10,3,0,25,0,'Structure/Cafe2','Icon/Cafe2','Cafe2'),
(15,15,1,1,300,0,60,2,0,0,0,10,2,0,15,0,'Structure/IceCreamParlor1','Icon/IceCreamParlor1','IceCreamParlor1'),
(2015,15,2,1,600,0,120,3,0,0,0,10,3,0,30,0,'Structure/IceCreamParlor2','Icon/IceCreamParlor2','IceCreamParlor2'),
(9,9,1,1,20,0,0,0,0,0,0,0,0,0,2,0,'Structure/FlowerBed1','Icon/FlowerBed1','FlowerBed1'),
(10,10,1,1,0,2,0,0,0,0,0,0,0,0,3,0,'Structure/LampPost1','Icon/LampPost1','LampPost1'),
(11,11,1,2,400,0,60,2,0,0,0,0,0,0,20,0,'Structure/Lighthouse1','Icon/Lighthouse1','Lighthouse1'),
(2011,11,2,4,800,0,300,4,0,0,0,0,0,0,40,0,'Structure/Lighthouse2','Icon/Lighthouse2','Lighthouse2'),
(12,12,1,3,0,10,0,0,0,0,0,0,0,0,30,0,'Structure/Statue1','Icon/Statue1','Statue1'),
(13,13,1,1,0,0,0,0,0,0,0,0,0,0,0,0,'Structure/Pier1','Icon/Pier1','Pier1'),
(2013,13,2,3,1000,0,300,5,0,0,0,0,0,0,50,0,'Structure/Pier2','Icon/Pier2','Pier2'),
(14,14,1,4,1500,0,600,6,0,0,0,0,0,0,60,0,'Structure/Dock1','Icon/Dock1','Dock1'),
(8,8,1,1,0,0,0,0,0,0,0,0,0,0,0,0,'Structure/Bush1','Icon/Bush1','Bush1'),
(16,16,1,1,0,0,0,0,0,0,0,0,0,0,0,0,'Structure/Boulder1','Icon/Boulder1','Boulder1'),
(17,17,1,1,0,0,0,0,0,0,0,0,1,0,0,0,'Structure/Tent1','Icon/Tent1','Tent1'),
(18,18,1,1,0,0,0,0,0,0,0,0,1,0,0,0,'Structure/Campfire1','Icon/Campfire1','Campfire1'),
(19,19,1,2,300,0,60,2,0,0,0,0,0,0,15,0,'Structure/Market1','Icon/Market1','Market1'),
(20,20,1,4,900,0,300,4,0,0,0,0,0,0,30,0,'Structure/Bazaar1','Icon/Bazaar1','Bazaar1'),
(21,21,1,3,600,0,120,3,0,0,0,0,0,0,20,0,'Structure/Casino1','Icon/Casino1','Casino1'),
(22,22,1,4,0,15,0,0,0,0,0,0,0,0,25,0,'Structure/Arcade1','Icon/Arcade1','Arcade1'),
(52,52,1,1,0,0,0,0,0,0,0,0,0,0,0,0,'Structure/OrderBoard1','Icon/OrderBoard1','OrderBoard1'),
(24,24,1,3,400,0,60,2,0,0,0,0,0,0,10,0,'Structure/NoticeBoard1','Icon/NoticeBoard1','NoticeBoard1'),
(121,121,1,3,1000,0,300,5,0,0,0,0,0,0,50,0,'Structure/University1','Icon/University1','University1'),
(2121,121,2,3,1000,0,300,5,0,0,0,0,0,0,50,0,'Structure/University2','Icon/University2','University2');
INSERT INTO "structure_build_cost" ("structure_id","count","require_coin","require_gem") VALUES (1,1,100,0),(1,2,150,0),(1,3,250,0),(3,1,50,0),(3,2,120,0);
INSERT INTO "structure_max_count" ("structure_id","user_level","count") VALUES
(2,1,0),(4,1,3),(6,1,0),(15,1,1),(11,1,0),(12,1,0),(13,1,1),(14,1,0),(19,1,0),(20,1,0),(21,1,0),(22,1,0),(52,1,1),(24,1,0),(121,1,0),
(1,1,2),(1,2,3),(1,3,4),(1,4,5),(2,2,1),(2,3,2),(2,4,2),(3,1,1),(3,2,2),(3,3,2),(3,4,3),(4,2,3),(4,3,3),(4,4,4),
(5,1,1),(5,2,1),(5,3,2),(5,4,2),(6,2,1),(6,3,1),(6,4,2),(7,1,1),(7,2,1),(7,3,1),(7,4,1),(15,2,1),(15,3,1),(15,4,1),
(9,1,5),(9,2,10),(9,3,10),(9,4,15),(10,1,5),(10,2,5),(10,3,10),(10,4,10),(11,2,1),(11,3,1),(11,4,1),(12,3,1),(12,4,1),
(19,2,1),(19,3,1),(19,4,1),(20,4,1),(21,3,1),(21,4,1),(22,4,1),(24,3,1),(24,4,1),(121,3,1);
INSERT INTO "structure_boost" ("structure_id","structure_boost_type","start_boost_rating","boost_count","boost_multiplier") VALUES
(7,'speed_up',1,3,0.1),(7,'coin',4,3,0.1),(7,'xp',7,3,0.1),(15,'speed_up',1,3,0.1),(15,'coin',4,3,0.1),(15,'xp',7,3,0.1);
INSERT INTO "structure_boost_item" ("boost_rating","item_id","item_quantity") VALUES (1,101,2),(2,101,4),(3,201,2),(4,103,2),(5,103,4),(6,202,2),(7,104,2),(8,104,4),(9,203,2);
INSERT INTO "item" ("item_id","item_type","edible","servable","order_noun_1","order_noun_2","buy_gem","sell_coin","unlock_level","item_name","item_description","item_time_needed","plural_name","item_sprite_name","item_icon_path","structure_hint_buy_gem","item_order_skip_gem","item_order_structure_id","item_order_coin","item_order_gem","item_order_xp","effort_value") VALUES
(101,'raw',1,1,'fresh','ripe',1,5,1,'Coconut','From the palm grove.',0,'Coconuts','Coconut','Item/Coconut',1,1,7,10,0,2,1),
(102,'raw',1,0,'fresh','brown',1,5,2,'Egg','From the wheat field.',0,'Eggs','Egg','Item/Egg',1,1,0,10,0,2,1),
(103,'raw',1,1,'sweet','wild',1,6,1,'Berry','From the palm grove.',0,'Berries','Berry','Item/Berry',1,1,7,12,0,2,1),
(104,'raw',0,0,'golden','dry',1,6,2,'Wheat','From the wheat field.',0,'Wheat','Wheat','Item/Wheat',1,1,0,12,0,2,1),
(201,'crafted',1,1,'cold','fresh',2,25,1,'Ice','Made at the cafe.',30,'Ice','Ice','Item/Ice',2,2,7,40,0,8,2),
(202,'crafted',1,1,'cold','thick',3,35,2,'Berry Smoothie','Made at the juice bar.',60,'Berry Smoothies','BerrySmoothie','Item/BerrySmoothie',2,2,7,55,0,10,3),
(203,'crafted',1,1,'warm','crusty',3,30,2,'Bread','Baked at the bakery.',60,'Breads','Bread','Item/Bread',2,2,15,50,0,10,3),
(204,'crafted',1,1,'sweet','big',4,60,3,'Cake','Baked at the bakery.',120,'Cakes','Cake','Item/Cake',3,3,15,90,1,18,4),
(301,'nonrecycle',0,0,'shiny','rare',5,0,1,'Pearl','A rare find.',0,'Pearls','Pearl','Item/Pearl',0,0,0,0,0,0,5),
(302,'nonrecycle',0,0,'old','torn',5,0,1,'Map Piece','Opens new land.',0,'Map Pieces','MapPiece','Item/MapPiece',0,0,0,0,0,0,5);
INSERT INTO "item_craft_recipe" VALUES (201,7,1,1,30,1,5,'Ice'),(202,7,1,2,60,2,8,'Berry Smoothie'),(203,15,1,2,60,2,8,'Bread'),(204,15,1,3,120,3,15,'Cake');
INSERT INTO "item_craft_material" ("item_id","material_item_id","quantity") VALUES (201,101,2),(202,103,2),(202,101,1),(203,104,2),(204,104,1),(204,102,2),(204,103,1);
INSERT INTO "item_requirement" ("structure_id","rating","item_id","quantity") VALUES (1,2,101,2),(5,2,201,2),(7,2,103,3),(11,2,203,2);
INSERT INTO "factory_slot" ("structure_id","slot","buy_gem") VALUES (7,1,0),(7,2,0),(7,3,5),(15,1,0),(15,2,0),(15,3,5);
INSERT INTO "market_slot" ("structure_id","slot","buy_gem","slot_type") VALUES (19,1,0,'normal'),(19,2,0,'normal'),(19,3,5,'normal'),(20,1,0,'normal'),(20,2,0,'normal'),(20,3,5,'normal');
INSERT INTO "market_hot_item" ("item_id","period","unlock_level","min_period","max_period","advertisement_min_period","advertisement_max_period","hot_item_description","xp_multiplier","coin_multiplier") VALUES
(101,600,1,60,180,30,90,'Coconuts are in demand!',1.5,2.0),(201,600,2,60,180,30,90,'Ice is in demand!',1.5,2.0),(203,600,2,60,180,30,90,'Fresh bread wanted!',1.5,2.0);
INSERT INTO "resource_item" ("structure_id","item_id","quantity") VALUES (3,101,2),(3,103,1),(4,104,2),(4,102,1);
INSERT INTO "resource_rare_item" ("structure_id","item_id","quantity","chance") VALUES (3,301,1,0.05),(4,301,1,0.05);
INSERT INTO "resource_drop_chance_zone" ("structure_id","start_chance_zone","high_chance_zone","no_chance_zone") VALUES (3,3,5,2),(4,3,5,2);
INSERT INTO "resource_drop_sequence" ("item_id") VALUES (101),(103),(101),(104);
INSERT INTO "obstacle_drop_chance_zone" ("structure_id","tier","start_chance_zone","high_chance_zone","no_chance_zone") VALUES (8,1,2,4,2);
INSERT INTO "obstacle_drop_sequence" ("item_id") VALUES (302),(101);
INSERT INTO "obstacle_expansion_item" ("structure_id","item_id","tier","chance") VALUES (8,302,1,0.3),(16,302,1,0.5);
INSERT INTO "storage_capacity_rating" ("rating","unlock_level","require_coin","earn_xp","capacity") VALUES (1,1,0,0,50),(2,2,500,20,75),(3,3,1000,40,100);
INSERT INTO "storage_item_requirement" ("rating","item_id","quantity") VALUES (2,104,2),(3,203,2);
INSERT INTO "character" ("character_id","character_type","character_name","display_name","character_gender","character_sprite_name","character_speed","bundle_name","resource_path","icon_path","tier","staying_time","is_unique","unlock_level") VALUES
(1,'staff','Sam','Sam','M','Sam',1.5,NULL,'Character/Sam','Icon/Sam',0,0,0,1),
(9,'staff','You','You','M','You',1.5,NULL,'Character/You','Icon/You',0,0,0,1),
(2,'staff','Mia','Mia','F','Mia',1.5,NULL,'Character/Mia','Icon/Mia',0,0,0,2),
(101,'guest','Tom','Tom','M','Tom',1.0,NULL,'Character/Tom','Icon/Tom',1,300,0,1),
(102,'guest','Ann','Ann','F','Ann',1.0,NULL,'Character/Ann','Icon/Ann',1,300,0,1),
(103,'guest','Leo','Leo','M','Leo',1.0,NULL,'Character/Leo','Icon/Leo',2,400,0,2),
(104,'guest','Captain Jo','Captain Jo','F','CaptainJo',1.0,NULL,'Character/CaptainJo','Icon/CaptainJo',2,600,1,2),
(301,'imo_character','Traveller','Traveller','M','Traveller',1.0,NULL,'Character/Traveller','Icon/Traveller',0,0,0,1);
INSERT INTO "guest_budget" ("character_id","budget_house_coin","budget_house_xp","budget_facility_coin","budget_facility_xp","budget_order_coin","budget_tips_coin","budget_tips_xp","budget_tips_gem","budget_tips_gem_chance") VALUES
(101,20,4,15,3,30,5,1,1,0.05),(102,20,4,15,3,30,5,1,1,0.05),(103,30,6,25,5,45,8,2,1,0.05),(104,50,10,40,8,80,15,3,2,0.1);
INSERT INTO "guest_drop_chance_zone" ("tier","start_chance_zone","high_chance_zone","no_chance_zone") VALUES (1,3,5,2),(2,3,5,2);
INSERT INTO "guest_drop_sequence" ("item_id") VALUES (101),(103);
INSERT INTO "guest_expansion_item" ("character_id","item_id","chance") VALUES (101,302,0.1),(103,302,0.2);
INSERT INTO "guest_interaction" ("unlock_level","interaction_name","icon_name","wait_period","interact_text","interact_period","earn_coin","earn_xp","interact_rush","interact_drop_special_chance","interact_drop_raw_chance","interact_drop_crafted_chance") VALUES
(1,'Chat','chat',30,'Tell me about the island!',20,10,2,1,0.0,0.5,0.1),(2,'Photo','photo',30,'Take a photo with me!',30,20,4,1,0.0,0.4,0.2);
INSERT INTO "guest_quest_requirement" ("character_id","quest_id") VALUES (104,6);
INSERT INTO "unique_guest_desire" ("character_id","desire_house_structure_id","desire_house_rating","desire_facility_structure_id","desire_facility_rating","desire_item_id") VALUES (104,2,1,5,1,201);
INSERT INTO "unique_guest_drop_chance_zone" ("character_id","start_chance_zone","high_chance_zone","no_chance_zone") VALUES (104,2,4,2);
INSERT INTO "unique_guest_trigger" ("quest_id","character_id","trigger_type") VALUES (6,104,'appear'),(10,104,'disappear');
INSERT INTO "vehicle" ("vehicle_name","tier","spawn_period","tween_in_period","stay_period","tween_out_period","rush_gem","vehicle_sprite_name","bundle_name","resource_path","icon_path","unlock_level") VALUES
('Boat',1,120,5,10,5,2,'Boat1',NULL,'Vehicle/Boat1','Icon/Boat1',1),('Boat',2,90,5,10,5,2,'Boat2',NULL,'Vehicle/Boat2','Icon/Boat2',3),
('OrderBoat',1,0,5,0,5,2,'OrderBoat1',NULL,'Vehicle/OrderBoat1','Icon/OrderBoat1',1);
INSERT INTO "order_boat" ("unlock_level","boat_min_time","boat_max_time","boat_raw_item_effort_value","boat_raw_item_max_quantity","boat_raw_item_cart","boat_craft_item_effort_value","boat_craft_item_max_quantity","boat_craft_item_cart","boat_session_reset_time") VALUES (1,300,900,4,5,2,6,3,1,3600),(2,300,900,4,5,2,6,3,1,3600),(3,300,900,5,6,2,7,4,1,3600),(4,300,900,6,8,2,8,5,1,3600);
INSERT INTO "session_config" VALUES (1,4,6,2,6,1,4);
INSERT INTO "fetcher_reward_chance" ("structure_id","total_cart","cart","item_id","item_quantity","item_chance") VALUES (13,3,1,301,1,0.5),(13,3,1,302,1,0.5),(13,3,2,302,1,1.0),(13,3,3,204,1,1.0);
INSERT INTO "time_limit_orders_noun" ("npc","level_show_from","adjective_1","adjective_2","adjective_3","adjective_4") VALUES ('Tom',1,'Quick','Tasty','Fresh','Big'),('Ann',2,'Sweet','Cold','Fine','Grand');
INSERT INTO "dynamic_quest_template" ("quest_type","quest_character_id","quest_title") VALUES ('give',101,'A Gift for Tom'),('serve',102,'Serve Ann'),('satisfy',103,'Make Leo Happy');
INSERT INTO "dynamic_quest" ("quest_type","user_level","quantity","time_limited_chance","quest_period","give_quest_reward_coin_multiplier","reward_coin","reward_gem","reward_xp") VALUES
('give',1,2,0.0,600,1.5,50,0,10),('give',2,3,0.2,900,1.5,80,0,15),('serve',1,2,0.0,600,1.0,40,0,8),('serve',2,3,0.2,900,1.0,60,0,12),('satisfy',1,1,0.0,600,1.0,60,0,10),('satisfy',3,2,0.2,900,1.0,90,1,20);
INSERT INTO "facility_event" ("structure_id","event_name","icon_path","unlock_level","period","rush_gem","earn_coin","earn_xp") VALUES (5,'Bubble Party','Icon/BubbleParty',1,60,1,40,8),(6,'Water Show','Icon/WaterShow',1,90,2,60,12);
INSERT INTO "quest" ("quest_id","quest_title","quest_order","quest_description","quest_finish_description","auto_start","is_visible","quest_character_id","unlock_level","time_limited","quest_period","reward_coin","reward_gem","reward_xp","start_dialog_group_id","finish_dialog_group_id") VALUES
(1,'Welcome',1,'Hear the traveller out.','Welcome to the island!',1,1,301,1,0,0,50,0,10,1,0),
(2,'A Roof for Guests',2,'Build two Beach Huts.','Guests have a place to stay.',1,1,301,1,0,0,100,1,20,0,2),
(3,'Cool Treat',3,'Hand in two Ice.','Delicious!',1,1,101,1,0,0,120,0,25,0,0),
(4,'Clear the Path',4,'Remove a Bush.','The way is clear.',1,1,301,1,0,0,60,0,10,0,0),
(5,'Savings',5,'Have 500 coins.','Well saved.',1,1,102,1,0,0,0,2,15,0,0),
(6,'Relax',6,'Hold a Bubble Party at the Jacuzzi.','What a party!',1,1,102,2,0,0,150,0,30,0,0),
(7,'Tidy Up',7,'Move a Flower Bed.','Looks better.',1,1,101,1,0,0,40,0,8,0,0),
(8,'The Camp',8,'Visit the traveller at the Tent.','He tells a story.',1,1,301,1,0,0,80,0,15,0,0),
(9,'More Room',9,'Upgrade the storage to 75.','Room for more.',1,1,101,2,0,0,100,1,20,0,0),
(10,'New Land',10,'Unlock the land to the east.','The island grows.',1,1,301,2,1,3600,200,2,40,0,0);
INSERT INTO "quest_prerequisite" ("quest_id","required_quest_id") VALUES (2,1),(3,2),(4,2),(5,3),(6,4),(7,4),(8,1),(9,5),(10,6);
INSERT INTO "quest_read_requirement" ("quest_id","task_text") VALUES (1,'Talk to the traveller');
INSERT INTO "quest_structure_requirement" ("quest_id","structure_id","rating","quantity") VALUES (2,1,1,2);
INSERT INTO "quest_item_requirement" ("quest_id","item_id","quantity","consume") VALUES (3,201,2,1);
INSERT INTO "quest_remove_requirement" ("quest_id","structure_id","rating","quantity") VALUES (4,8,1,1);
INSERT INTO "quest_currency_requirement" ("quest_id","require_coin","require_gem") VALUES (5,500,0);
INSERT INTO "quest_event_requirement" ("quest_id","structure_id","facility_event_id","count") VALUES (6,5,1,1);
INSERT INTO "quest_move_requirement" ("quest_id","structure_id") VALUES (7,9);
INSERT INTO "quest_imo_requirement" ("quest_id","imo_trigger_id","quantity","visible") VALUES (8,1,1,1);
INSERT INTO "quest_storage_requirement" ("quest_id","storage_count") VALUES (9,75);
INSERT INTO "quest_tile_group_requirement" ("quest_id","tile_group_id") VALUES (10,14);
INSERT INTO "quest_item_reward" ("quest_id","item_id","quantity") VALUES (3,202,1),(10,301,1);
INSERT INTO "quest_requirement" ("structure_id","quest_id") VALUES (2,2);
INSERT INTO "dialog_group" VALUES (1,0),(2,0),(3,0),(100001,3);
INSERT INTO "dialog" ("dialog_group_id","character_id","dialog_order","dialog_text") VALUES
(1,301,1,'Welcome, friend! This island needs a caretaker.'),(1,301,2,'Build huts and the guests will come.'),
(2,301,1,'Your first guests are arriving!'),(3,301,1,'Look, the boat is here.'),(3,101,2,'What a lovely island!');
INSERT INTO "map_cutscene" ("map_cutscene_name","map_cutscene_order","dialog_group_id") VALUES ('Arrival',1,100001),('Camp',1,1);
INSERT INTO "imo_spot" ("imo_spot_name","position_x","position_z") VALUES ('TentStart',22.0,26.0),('TentFinish',24.0,26.0),('PierStart',20.0,22.0),('PierFinish',22.0,22.0);
INSERT INTO "imo_trigger" ("structure_id","character_id","imo_animation_name","start_imo_spot_name","finish_imo_spot_name","rotation","camera_focus_type","bubble_sprite_name","bubble_quest_id","dialog_group_id","appear_quest_id","disappear_quest_id","appear_map_cutscene_name","disappear_map_cutscene_name","disappear_tutorial_id") VALUES
(17,301,'Wave','TentStart','TentFinish',180.0,'structure','QuestBubble',8,1,8,9,'','',''),
(0,9,'Wave','PierStart','PierFinish',90.0,'character','',0,0,0,0,'Arrival','','StoryIntroYouArrival');
INSERT INTO "animation" ("animation_name","particle_effect_name","asset_library_animation_id") VALUES ('Idle',NULL,1),('Wave',NULL,2),('Cheer','Sparkle',3);
INSERT INTO "animation" ("animation_id","animation_name","particle_effect_name","asset_library_animation_id") VALUES (10,'Smile',NULL,10),(187,'Clap','Sparkle',187);
INSERT INTO "panel_animation" ("animation_type","character_id","face_animation","body_animation") VALUES ('idle',301,1,1),('action',301,2,2),('idle',9,1,1),('action',9,2,2);
INSERT INTO "asset" ("asset_name","asset_type","json_data","json_type") VALUES ('TravellerLook','json','{"template":"3DPackages/Template/template.1.efa","material":"3DPackages/Material/texture_c_hd.1.efa"}','character');
INSERT INTO "character_asset" ("character_id","asset_id") VALUES (301,1);
INSERT INTO "achievement" ("achievement_type","reference_id","title","description","google_id","icon") VALUES ('structure',1,'Host','Build a Beach Hut.','host','Icon/Host'),('level',2,'Growing','Reach level 2.','growing','Icon/Growing');
INSERT INTO "tutorial_prerequisite" ("tutorial_id","required_tutorial_id","quest_id") VALUES ('StoryIntroYouArrival','StoryIntro',0),('StoryIntroCheer','StoryIntroYouArrival',0),('StartTutorial','StoryIntroCheer',0),('RemoveObstacle','StartTutorial',0),
('GuestHouseDesire','BuildHouse',0),('GuestArrival','BuildHouse',0),('SecondGuestZoom','GuestHouseDesire',0),('Searching','SecondGuestZoom',0),('GuestItemOrderDesire','Searching',0),
('GuestArrival2','GuestItemOrderDesire',0),('BuildRecource','GuestItemOrderDesire',0),('FactoryCrafting','StartCraftTutorial',0),('BuildHouse','RemoveObstacle',0),('StartCraftTutorial','BuildRecource',0),('StartEventTutorial','BuildFactory',0);
INSERT INTO "tutorial_dialog" ("tutorial_dialog_name","next_tutorial_dialog_name","character_id","face_animation","body_animation","dialog_text") VALUES
('StartTutorial1','StartTutorial2',301,1,1,'Let me show you around.'),('StartTutorial2','StartTutorial3',301,1,1,'First, clear that bush.'),
('StartTutorial3','StartTutorial4',301,1,1,'Now build a Beach Hut.'),('StartTutorial4',NULL,301,1,1,'Guests will come by boat.'),
('StartCraftTutorial1',NULL,301,1,1,'The Cafe turns coconuts into Ice.'),('RushTutorial',NULL,301,1,1,'Gems finish the work at once.'),
('TutorialEnd',NULL,301,1,2,'You are ready. Enjoy your island!'),
('BuildHouse1','BuildHouse2',301,1,1,'A hut gives the guests a place to stay.'),('BuildHouse2','BuildHouseAdd1',301,1,1,'You have coins enough for one.'),('BuildHouseAdd1','BuildHouseAdd2',301,1,1,'Guests pay for a good night.'),('BuildHouseAdd2',NULL,301,1,1,'Tap the build button.'),('BuildHousePanel',NULL,301,1,1,'Pick the Beach Hut.'),('BuildHouse3',NULL,301,1,1,'Place it and confirm.'),('BuildHouse4',NULL,301,1,1,'Tap the hut when it is done.'),('GuestArrival1',NULL,301,1,1,'Here come the guests!'),('GuestArrival2',NULL,301,1,1,'More guests are on the way.'),('GuestHouseDesire1',NULL,301,1,1,'This guest wants a room.'),('GuestHouseDesire2',NULL,301,1,1,'Tap the guest.'),('GuestHouseDesire3',NULL,301,1,1,'Show the guest to the hut.'),('GuestHouseDesire4',NULL,301,1,1,'The guest is happy.'),('SecondGuestZoom1',NULL,301,1,1,'This guest would like a coconut.'),('Searching1','Searching2',301,1,1,'The palm grove has coconuts.'),('Searching2',NULL,301,1,1,'Tap the coconut to pick it up.'),('GuestItemOrderDesire1',NULL,301,1,1,'Tap the guest who is hungry.'),('GuestItemOrderDesire2',NULL,301,1,1,'Give the coconut.'),('GuestItemOrderDesire3','GuestItemOrderDesire4',301,1,1,'Well served!'),('GuestItemOrderDesire4',NULL,301,1,1,'Guests pay for what they get.'),('BuildRecource1','BuildRecourceZoom1',301,1,1,'We need more to offer.'),('BuildRecourceZoom1','BuildRecourceZoom2',301,1,1,'Let us build a resource.'),('BuildRecourceZoom2','BuildRecourcePanel3',301,1,1,'Build 3 Water Fountains.'),('BuildRecourcePanel3',NULL,301,1,1,'Pick the Water Fountain.'),('BuildRecourceZoom4','BuildRecourceZoom5',301,1,1,'One is done.'),('BuildRecourceZoom5','BuildRecourcePanel6',301,1,1,'Build another.'),('BuildRecourcePanel6',NULL,301,1,1,'Pick the Water Fountain.'),('BuildRecourceZoom7','BuildRecourceZoom8',301,1,1,'Two are done.'),('BuildRecourceZoom8','BuildRecourcePanel9',301,1,1,'One more.'),('BuildRecourcePanel9',NULL,301,1,1,'Pick the Water Fountain.'),('BuildRecource2','BuildRecource3',301,1,1,'All built!'),('BuildRecource3',NULL,301,1,1,'This guest wants Ice.'),('BuildFactory1','BuildFactoryZoom1',301,1,1,'Time for a factory.'),('BuildFactoryZoom1','BuildFactoryZoom2',301,1,1,'Tap the build button.'),('BuildFactoryZoom2','BuildFactoryPanel',301,1,1,'Factories make goods.'),('BuildFactoryPanel',NULL,301,1,1,'Pick the Ice Cream Parlor.'),('BuildFactory2',NULL,301,1,1,'Close the panel when you are done.'),('FactoryCrafting1',NULL,301,1,1,'Let us make Ice at the Cafe.'),('FactoryCrafting2',NULL,301,1,1,'Pick the recipe.'),('FactoryCrafting3',NULL,301,1,1,'Start crafting.'),('FactoryCrafting4',NULL,301,1,1,'Gems finish it at once.'),('FactoryCrafting5',NULL,301,1,1,'Tap the Cafe to collect.'),('FactoryCrafting6',NULL,301,1,1,'Now give the Ice to the guest.'),('FacilityEvent1',NULL,301,1,1,'The Jacuzzi can hold a party.'),('FacilityEvent2','FacilityEvent3',301,1,1,'Tap the Jacuzzi.'),('FacilityEvent3',NULL,301,1,1,'Start the Bubble Party.'),('FacilityEvent4',NULL,301,1,1,'Tap the Jacuzzi again.'),('FacilityEvent5',NULL,301,1,1,'Collect the reward.');
INSERT INTO "slot_machine_buyin" ("spin_type","buyin_type","buyin_amount","user_level") VALUES ('left','coin',50,1),('center','coin',100,1),('right','gem',1,1),('left','coin',80,3),('center','coin',150,3),('right','gem',2,3);
INSERT INTO "slot_machine_multiplier" ("buyin_multiplier","payout_multiplier","spin_type","multiplier_chance","name","image_path","max_win_prize","special_item_id") VALUES
(1.0,1.0,'left',0.8,'x1','Slot/x1','coin',101),(2.0,2.0,'left',0.2,'x2','Slot/x2','coin',101),(1.0,1.0,'center',0.8,'x1','Slot/x1','coin',201),(3.0,3.0,'center',0.2,'x3','Slot/x3','coin',201),(1.0,1.0,'right',1.0,'x1','Slot/x1','gem',301);
INSERT INTO "slot_machine_payout" ("spin_type","payout_type","payout_item_id","payout_count","payout_chance","coin_multiplier","unlock_level","win_size","face_animation","body_animation") VALUES
('left','coin',0,50,6,1.0,1,1,1,3),('left','item',101,2,4,0,1,1,1,3),('center','coin',0,150,6,1.5,1,2,1,3),('center','item',201,1,4,0,1,2,1,3),('right','gem',0,2,2,0,1,3,1,3),('right','coin',0,100,6,1.0,1,1,1,3),('right','item',301,1,2,0,1,3,1,3);
INSERT INTO "iap_product" ("name","sprite_name","sku","type","amount","purchase_cost","bonus") VALUES
('Pile of Coins','Coins1','coins_small','coin',1000,0.99,NULL),('Chest of Coins','Coins2','coins_large','coin',6000,4.99,'20%'),('Handful of Gems','Gems1','gems_small','gem',10,0.99,NULL),('Bag of Gems','Gems2','gems_large','gem',60,4.99,'20%');
INSERT INTO "tile_type" ("tile_type_name","tile_type_sprite_name","build_coin","unlock_level") VALUES ('rock','Rock',0,1),('land','Land',0,1),('water','Water',0,1);
INSERT INTO "tile_group" ("tile_group_id","unlock_level","buy_coin","available","available_quest_id","visible","remove_coin_per_unit","remove_earn_xp_per_unit") VALUES
(1,4,2000,1,0,0,5,1),(2,4,2000,1,0,0,5,1),(3,3,1500,1,0,0,5,1),(4,4,2000,1,0,0,5,1),(5,4,2000,1,0,0,5,1),
(6,4,2000,1,0,0,5,1),(7,3,1500,1,0,1,5,1),(8,2,800,1,0,1,5,1),(9,3,1500,1,0,1,5,1),(10,4,2000,1,0,0,5,1),
(11,3,1500,1,0,0,5,1),(12,1,0,1,0,1,5,1),(13,1,0,1,0,1,5,1),(14,2,600,1,6,1,5,1),(15,4,2000,1,0,0,5,1),
(16,4,2000,1,0,0,5,1),(17,3,1500,1,0,1,5,1),(18,2,800,1,0,1,5,1),(19,3,1500,1,0,1,5,1),(20,4,2000,1,0,0,5,1),
(21,4,2000,1,0,0,5,1),(22,4,2000,1,0,0,5,1),(23,3,1500,1,0,0,5,1),(24,4,2000,1,0,0,5,1),(25,4,2000,1,0,0,5,1);
INSERT INTO "tile_group_item_requirement" ("tile_group_id","item_id","quantity") VALUES (14,302,1),(8,302,2);
INSERT INTO "adjacent_tile_group" ("tile_group_1_id","tile_group_2_id") VALUES
(1,2),(2,3),(3,4),(4,5),(6,7),(7,8),(8,9),(9,10),(11,12),(12,13),(13,14),(14,15),(16,17),(17,18),(18,19),(19,20),(21,22),(22,23),(23,24),(24,25),
(1,6),(6,11),(11,16),(16,21),(2,7),(7,12),(12,17),(17,22),(3,8),(8,13),(13,18),(18,23),(4,9),(9,14),(14,19),(19,24),(5,10),(10,15),(15,20),(20,25);
INSERT INTO "user_tile" ("map_id","row","column","tile_type_id","variation_index","tile_group_id")
WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 49)
SELECT 1, r.i, c.i, 2, 0, (c.i / 10) * 5 + r.i / 10 + 1 FROM n AS r, n AS c;
INSERT INTO "locked_user_structure" ("structure_id","map_id","rating","position_x","position_z","rotation","is_invisible") VALUES (16,1,1,34.0,24.0,0,0),(8,1,1,36.0,28.0,0,0),(16,1,1,44.0,24.0,0,0);
